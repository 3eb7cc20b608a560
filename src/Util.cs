/*
 * Parses page-range strings such as "1-10,13" into page numbers. ParsePage limits the result by a
 * page count, skips repeats inside ranges, and returns null for empty or unparsable input; every
 * converter here treats null as all pages. ParsePageList keeps the numbers unbounded and in the
 * order written.
 */
using System;
using System.Collections.Generic;

namespace AsposeTools
{
    /// <summary>
    /// 页码解析等辅助方法
    /// </summary>
    internal class Util
    {
        /// <summary>
        /// 记录调试数据
        /// </summary>
        /// <param name="strInfo"></param>
        public static void LogDebug(string strInfo)
        {
        }

        /// <summary>
        /// 解析页码范围
        /// </summary>
        /// <param name="pageSet">页码范围，如“1-10,13”</param>
        /// <param name="count">最大页码，-1不限制</param>
        /// <returns></returns>
        public static List<int> ParsePage(string pageSet, int count, string fileName, string pwd)
        {
            if (string.IsNullOrEmpty(pageSet))
            {
                return null;
            }
            // The text of int.MaxValue stands for the last page and is replaced by the count
            // CToolPage reports, asked again up to five more times while it reads 0.
            // "3-2147483647" on a 10-page file becomes "3-10".
            string strTemp = int.MaxValue.ToString();
            if (pageSet.IndexOf(strTemp) >= 0)
            {
                CToolPage.GetPageCount(fileName, pwd, false);
                int pagecount1 = CToolPage.intResult;
                for (int i = 5; pagecount1 == 0 && i > 0; i--)
                {
                    CToolPage.GetPageCount(fileName, pwd, false);
                    pagecount1 = CToolPage.intResult;
                }
                string strCount = pagecount1.ToString();
                pageSet = pageSet.Replace(strTemp, strCount);
            }
            List<int> listResult = new List<int>();
            try
            {
                // Entries keep the order written, and single numbers are not checked against
                // earlier ones, so "1-3,2" gives [1,2,3,2].
                string[] arrTemp = pageSet.Split(new char[] { ',' });
                for (int i = 0; i < arrTemp.Length; i++)
                {
                    // An entry that is not a plain integer and has no dash, such as "abc" or the
                    // empty piece in "1,,2", reaches the range branch with only one part. Reading
                    // arrTemp2[1] then throws, and the catch returns null.
                    int page = 0;

                    //单页码
                    if (arrTemp[i].Contains("-") == false && int.TryParse(arrTemp[i].Trim(), out page))
                    {
                        if (page > 0 && (count == -1 || page <= count))
                        {
                            listResult.Add(page);
                        }
                    }
                    else//页码区间
                    {
                        int start = 0;
                        int end = 0;
                        string[] arrTemp2 = arrTemp[i].Split('-');
                        // A part that fails to parse counts as 0, so open ends still work: "-5"
                        // and "5-" both become 0 to 5 and yield pages 1 to 5, because 0 is dropped
                        // below.
                        int.TryParse(arrTemp2[0], out start);
                        int.TryParse(arrTemp2[1], out end);

                        // Reversed bounds are swapped, so "10-3" gives 3 through 10 in ascending
                        // order.
                        if (start >= end)
                        {
                            int swap = start;
                            start = end;
                            end = swap;
                        }
                        for (int j = start; j <= end; j++)
                        {
                            if (j > 0 && (j <= count || count == -1))
                            {
                                if (!listResult.Contains(j))
                                {
                                    listResult.Add(j);
                                }
                            }
                        }
                    }
                }
                return listResult;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Unlike ParsePage, this applies no bound, keeps duplicates, accepts 0 and keeps
        /// descending ranges descending: "7-5,2" gives [7,6,5,2]. An open end such as "5-" or "-5"
        /// yields only 5. A non-numeric part makes int.Parse throw FormatException, and nothing
        /// here catches it.
        /// </summary>
        public static int[] ParsePageList(string pageRange)
        {
            System.Collections.ArrayList pageList = new System.Collections.ArrayList();

            string[] pageStrings = pageRange.Split(new char[] { ',' });
            foreach (string s in pageStrings)
            {
                if (s != "")
                {
                    string[] ss = s.Split(new char[] { '-' });
                    if (ss.Length == 1)
                    {
                        if (ss[0] != "")
                            pageList.Add(int.Parse(ss[0]));
                    }
                    else if (ss.Length > 1)
                    {
                        int start = 0, end = 0;
                        if (ss[0] != "")
                            start = int.Parse(ss[0]);
                        if (ss[1] != "")
                            end = int.Parse(ss[1]);
                        if (start == 0 || end == 0)
                        {
                            if (start != end)
                            {
                                if (start == 0)
                                    pageList.Add(end);
                                else
                                    pageList.Add(start);
                            }
                        }
                        else
                        {
                            if (start == end)
                                pageList.Add(start);
                            else
                            {
                                if (start < end)
                                    for (int i = start; i <= end; i++)
                                        pageList.Add(i);
                                else
                                    for (int i = start; i >= end; i--)
                                        pageList.Add(i);
                            }
                        }
                    }
                }
            }
            int[] pages = (int[])pageList.ToArray(typeof(int));
            return pages;
        }
    }
}
