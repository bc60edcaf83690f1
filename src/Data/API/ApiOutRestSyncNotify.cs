/*
 * Turns Notify rows into response entries in two shapes. SetObjsFromNotifyList fills the flat objs
 * list, and SetPagingObjsFromNotifyList fills obj with page counters and a vos list. Neither
 * setter touches the other's property, so whichever one is not called stays null. Each entry
 * copies the sender, receiver and message and formats cdate as text with a literal T and
 * milliseconds.
 */
using System.Collections.Generic;
using IxdaLin.Data.Database;
using IxdaLin.Utils;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncNotify : ApiOut
    {
        /// <summary>
        /// Carries names as well as ids for both ends, copied straight from Notify.
        /// </summary>
        public class ApiOutRestSyncNotifyObj
        {
            public string fromuserid { get; set; }        
            public string fromusername { get; set; }  
            public string touserid { get; set; }        
            public string tousername { get; set; }        
            public string msg { get; set; }
            public string cdate { get; set; }             
        }
        public List<ApiOutRestSyncNotifyObj> objs { get; set; }

        /// <summary>
        /// notifylist must not be null. An empty list gives an empty objs, and the order follows
        /// the input.
        /// </summary>
        public void SetObjsFromNotifyList(List<Notify> notifylist)
        {
            objs = new List<ApiOutRestSyncNotifyObj>();
            foreach (Notify f in notifylist)
            {
                ApiOutRestSyncNotifyObj l = new ApiOutRestSyncNotifyObj();
                l.fromuserid = f.fromuserid;
                l.fromusername = f.fromusername;
                l.touserid = f.touserid;
                l.tousername = f.tousername;
                l.msg = f.msg;
                l.cdate = DateTimeUtil.ToStr(f.cdate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                objs.Add(l);
            }
        }

        public class ApiOutRestSyncNotifyPagingObj
        {
            public long max_result { get; set; }          
            public long page_count { get; set; }          
            public long page_no { get; set; }             
            public long row_count { get; set; }           
            public string keyword { get; set; }           
            public List<ApiOutRestSyncNotifyObj> vos { get; set; }
        }
        public ApiOutRestSyncNotifyPagingObj obj { get; set; }
        /// <summary>
        /// Page counters are copied as given. The entry mapping matches SetObjsFromNotifyList, so a
        /// field added to one should also be added to the other.
        /// </summary>
        public void SetPagingObjsFromNotifyList(long page_no, long max_result, long page_count, long row_count, List<Notify> notifylist)
        {
            obj = new ApiOutRestSyncNotifyPagingObj();
            obj.page_no = page_no;
            obj.max_result = max_result;
            obj.page_count = page_count;
            obj.row_count = row_count;
            obj.vos = new List<ApiOutRestSyncNotifyObj>();
            foreach (Notify f in notifylist)
            {
                ApiOutRestSyncNotifyObj l = new ApiOutRestSyncNotifyObj();
                l.fromuserid = f.fromuserid;
                l.fromusername = f.fromusername;
                l.touserid = f.touserid;
                l.tousername = f.tousername;
                l.msg = f.msg;
                l.cdate = DateTimeUtil.ToStr(f.cdate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                obj.vos.Add(l);
            }
        }
    }
}
