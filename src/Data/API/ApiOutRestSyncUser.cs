/*
 * Turns Uservo records into a REST reply of flat user entries whose three dates are text.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncUser : ApiOut
    {
        public List<ApiOutRestSyncUserObj> objs { get; set; }

        /// <summary>
        /// Builds a new objs list on every call, one entry per user in input order. An empty input
        /// yields an empty list rather than null, and a null input throws at the foreach.
        /// </summary>
        public void SetObjsFromUservos(List<Uservo> uservos)
        {
            objs = new List<ApiOutRestSyncUserObj>();
            foreach (Uservo f in uservos)
            {
                ApiOutRestSyncUserObj l = new ApiOutRestSyncUserObj();

                l.userid = f.userid;
                l.username = f.username;
                l.note = f.note;
                l.diskused = f.diskused;
                l.isdelete = f.isdelete;
                // All three dates share one pattern: date, a literal T, and time to milliseconds,
                // with no zone suffix.
                l.idate = DateTimeUtil.ToStr(f.idate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.cdate = DateTimeUtil.ToStr(f.cdate, "yyyy-MM-dd'T'HH:mm:ss.fff");

                objs.Add(l);
            }
        }

        public class ApiOutRestSyncUserObj
        {
            public string userid { get; set; }
            public string username { get; set; }
            public string note { get; set; }
            public long diskused { get; set; }
            public int isdelete { get; set; }
            public string idate { get; set; }
            public string udate { get; set; }
            public string cdate { get; set; }
        }
    }
}
