/*
 * Keeps one shared static list of resource-list entries, each describing an asset bundle by name,
 * variant name, md5, size, group and version. Serialize fills the list from a Table after clearing
 * it, and DeserializeSort turns it back into table text with a two-line header of column names and
 * types. The lookup helpers search the list by bundle name. Two static callbacks let other code
 * answer sub-package questions; without them the answers are false and an empty path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaRen
{

    public class c_updatelist
    {
        public string abname;
        public string varname;
        public string md5;
        public int size;
        public string group;
        public string version;

        /// <summary>
        /// Shared by all callers; Serialize replaces its contents and DeserializeSort may reorder
        /// it.
        /// </summary>
        public static List<c_updatelist> gInfoList = new List<c_updatelist>();

        
        /// <summary>
        /// Linear search that returns the first entry with a matching name, or -1; any later entry
        /// with the same name is never found.
        /// </summary>
        public static int IndexOf(string abname)
        {
            for (int i = 0, j = gInfoList.Count; i < j; ++i)
            {
                var p = gInfoList[i];
                if (p.abname == abname)
                    return i;
            }

            return -1;
        }

        public static bool Contains(string abname)
        {
            return IndexOf(abname) >= 0;
        }

        public static c_updatelist GetThis(string abname)
        {
            var idx = IndexOf(abname);
            if (idx < 0)
            {
                // Reports the missing name through Debuger before returning null; TryGetThis is
                // the alternative that reports nothing.
                Debuger.PopException<c_updatelist>(null, "c_updatelist -> get this not find abname: {0}", abname);
                return null;
            }
            else
                return gInfoList[idx];
        }

        public static bool TryGetThis(out c_updatelist p, string abname)
        {
            var idx = IndexOf(abname);
            if (idx < 0)
            {
                p = null;
                return false;
            }
            p = gInfoList[idx];
            return true;
        }

        public static bool RemoveThis(string abname)
        {
            var idx = IndexOf(abname);
            if (idx < 0)
                return false;
            gInfoList.RemoveAt(idx);
            return true;
        }

        public static void Clear()
        {
            gInfoList.Clear();
        }

        public static void Serialize(Table table)
        {
            Clear();

            var abname = table.GetColIndex("abname");
            var varname = table.GetColIndex("varname");
            var md5 = table.GetColIndex("md5");
            var size = table.GetColIndex("size");
            var group = table.GetColIndex("group");
            var version = table.GetColIndex("version");

            // Row 2 is the first data row because rows 0 and 1 hold the column names and types,
            // the same two header lines that DeserializeSort writes.
            for (int i = 2, j = table.mRowHeight; i < j; ++i)
            {
                var p = new c_updatelist();
                table.TryRead(i, abname, out p.abname);
                table.TryRead(i, varname, out p.varname);
                table.TryRead(i, md5, out p.md5);
                table.TryRead(i, size, out p.size);
                table.TryRead(i, group, out p.group);
                //reslist 可能没有 version 不校验
                if (version < 0)
                {
                    // A negative column index means the table has no version column, so the
                    // version is left empty instead of being read.
                    p.version = string.Empty;
                }
                else
                {
                    table.TryRead(i, version, out p.version);
                } 
                gInfoList.Add(p);
            }
        }

        public override string ToString()
        {
            // Fields are joined with tabs in the same order as the column names in
            // DeserializeSort, so each entry becomes one table row.
            var content = new string[6];
            abname.TryParse(out content[0]);
            varname.TryParse(out content[1]);
            md5.TryParse(out content[2]);
            size.TryParse(out content[3]);
            group.TryParse(out content[4]);
            version.TryParse(out content[5]);
            return string.Join("\t", content);
        }

        public static string DeserializeSort(Comparison<c_updatelist> comparison)
        {
            string[] colNames = { "abname", "varname", "md5", "size", "group", "version" };
            string[] colTypes = { "string", "string", "string", "Int32", "string", "string" };

            var headerLines = new string[] { string.Join("\t", colNames), string.Join("\t", colTypes) };

            if (comparison != null)
            {
                // The shared list is sorted in place, so later index lookups see the new order.
                gInfoList.Sort(comparison);
            }

            return Table.Deserialize(gInfoList, headerLines);
        }

        public static string Deserialize()
        {
            return DeserializeSort(null);
        }

        public static Func<string, bool> HasSubPackageCallBack;

        public static bool HasSubPackage(string abName)
        {
            if(HasSubPackageCallBack!=null)
            {
                return HasSubPackageCallBack(abName);
            }
            return false;
        }
        //获取子包中的文件路径
        public delegate bool SubpackagePathAndVerify(string abName,out string path);
        public static SubpackagePathAndVerify SubpackagePathAndVerifyCallBack;
        /// <summary>
        /// Returns false with an empty path when no callback is registered.
        /// </summary>
        public static bool GetSubpackagePathAndVerify(string abName, out string path)
        {
            if(SubpackagePathAndVerifyCallBack!=null)
            {
                return SubpackagePathAndVerifyCallBack(abName, out path);
            }
            path = string.Empty;
            return false;
        }

      
    }
}
