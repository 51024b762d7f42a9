/*
 * Defines family ranks and a serializable struct binding one rank to its UI sprites, labels and
 * game objects.
 */
using System;

namespace KFamily { 
	/// <summary>
	/// Ranks are numbered from 1, so the default value 0 matches no member.
	/// </summary>
	public enum FamilyPosition {
		Captain = 1,
	    ViceCaptain = 2,	//副族长
		GroupLeader = 3,	//堂主
		Regular = 4,		//精英
		Signed = 5,			//成员
		None = 6,			//无族职位
	};

    [System.Serializable]
    public struct PositionInfo {
        public FamilyPosition       position;
        public UISprite             factionSpr;
        public UISprite             headSpr;
        public UILabel              levelLab;
        public UILabel              nameLab;
        public UnityEngine.GameObject         nonObj;
        public UnityEngine.GameObject         infoObj;
        public UnityEngine.GameObject         dismissBtn;
    };
}
