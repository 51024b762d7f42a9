/*
 * Account and payment type enums; the unknown member of each is zero.
 */
using UnityEngine;

public enum AccountType
{
    AT_Unknown = 0,
    AT_Internal = 1,
    AT_Business = 2,
    AT_SohaGame = 3,
    AT_Count = 4,
}

public enum PayType
{
    PT_Unknown = 0,
    PT_Google = 1,
    PT_ECPay = 2,
    PT_MyCard = 3,
    PT_Apple = 4,
}
