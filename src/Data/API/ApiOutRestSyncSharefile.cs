/*
 * Turns Sharefile database records into a REST reply of flat entries whose dates are text.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncSharefile : ApiOut
    {
        public List<ApiOutRestSyncShareObj> objs { get; set; }

        /// <summary>
        /// Replaces objs with a new list each call, one entry per record in input order, so a
        /// second call does not append. An empty input gives an empty list; a null input throws at
        /// the foreach.
        /// </summary>
        public void SetObjsFromSharefiles(List<Sharefile> sharefiles)
        {
            objs = new List<ApiOutRestSyncShareObj>();
            foreach (Sharefile f in sharefiles)
            {
                ApiOutRestSyncShareObj l = new ApiOutRestSyncShareObj();

                l.filenamefull = f.filenamefull;
                l.fromuserid = f.fromuserid;
                l.touserid = f.touserid;
                l.isdirectory = f.isdirectory;
                // The pattern gives the date, a literal T, then the time to milliseconds, with no
                // zone suffix.
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");

                objs.Add(l);
            }
        }

        public class ApiOutRestSyncShareObj
        {
            public string filenamefull { get; set; }
            public string fromuserid { get; set; }
            public string touserid { get; set; }
            public int isdirectory { get; set; }
            public string ddate { get; set; }
            public string udate { get; set; }
        }
    }
}
