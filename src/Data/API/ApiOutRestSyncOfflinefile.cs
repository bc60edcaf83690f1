/*
 * Maps Offlinefile rows one to one into response entries. It keeps filenamefull, fromuserid and
 * isdirectory, formats ddate and udate as text, and does not send cdate.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncOfflinefile : ApiOut
    {
        public class ApiOutRestSyncOfflineObj
        {
            public string filenamefull { get; set; }      
            public string fromuserid { get; set; }        
            public int isdirectory { get; set; }          
            public string ddate { get; set; }             
            public string udate { get; set; }             
        }
        public List<ApiOutRestSyncOfflineObj> objs { get; set; }

        /// <summary>
        /// Each call replaces objs with a new list in input order. A null offlinefiles throws in
        /// the foreach, and an empty one gives an empty list.
        /// </summary>
        public void SetObjsFromOfflinefiles(List<Offlinefile> offlinefiles)
        {
            objs = new List<ApiOutRestSyncOfflineObj>();
            foreach (Offlinefile f in offlinefiles)
            {
                ApiOutRestSyncOfflineObj l = new ApiOutRestSyncOfflineObj(); 
                l.filenamefull = f.filenamefull;
                l.fromuserid = f.fromuserid;
                l.isdirectory = f.isdirectory;
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                objs.Add(l);
            }
        }
    }
}
