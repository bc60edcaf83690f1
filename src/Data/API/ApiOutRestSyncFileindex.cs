/*
 * Builds a paged response for the file index sync. SetObjsFromFilevos fills one paging object with
 * the caller's page counters, an optional single entry for the requested filenamefull, and one
 * list entry for each FileVO. Every entry copies a FileVO field by field, drops cdate, and turns
 * the four dates into text with a literal T and milliseconds. The page counters are stored exactly
 * as given; nothing here computes or checks them.
 */
using System.Collections.Generic;
using IxdaLin.Data.Database;
using IxdaLin.Utils;

namespace IxdaLin.Data.API
{
    public class ApiOutRestSyncFileindex : ApiOut
    {
        /// <summary>
        /// Flat, string-dated form of FileVO sent to clients; both fileobj and each entry in vos
        /// use this type.
        /// </summary>
        public class ApiOutRestSyncFileindexObj
        {
            public string filenamefull { get; set; }      
            public string parentpath { get; set; }        
            public string filename { get; set; }          
            public string fileext { get; set; }           
            public long filesize { get; set; }            
            public string lastwritetimeutc { get; set; }  
            public string creationtimeutc { get; set; }   
            public int filetype { get; set; }             
            public int isdirectory { get; set; }          
            public string fromuserid { get; set; }        
            public string ddate { get; set; }             
            public string udate { get; set; }             
        }

        public class ApiOutRestSyncFileindexPagingObj
        {
            public long max_result { get; set; }          
            public long page_count { get; set; }          
            public long page_no { get; set; }             
            public long row_count { get; set; }           
            public string filenamefull { get; set; }      
            /// <summary>
            /// Null when the caller passes no FileVO for the path.
            /// </summary>
            public ApiOutRestSyncFileindexObj fileobj { get; set; }  
            public List<ApiOutRestSyncFileindexObj> vos { get; set; }
        }

        public ApiOutRestSyncFileindexPagingObj obj { get; set; }

        /// <summary>
        /// Calling this again replaces obj entirely rather than merging into it.
        /// </summary>
        public void SetObjsFromFilevos(long page_no, long max_result, long page_count, long row_count, string filenamefull, FileVO fileobj, List<FileVO> filevos)
        {
            obj = new ApiOutRestSyncFileindexPagingObj();
            obj.page_no = page_no;
            obj.max_result = max_result;
            obj.page_count = page_count;
            obj.row_count = row_count;
            obj.filenamefull = filenamefull;
            // A null fileobj is allowed and leaves obj.fileobj null. filevos has no such check, so
            // it must be a list, though it may be empty.
            if (fileobj != null)
            {
                obj.fileobj = new ApiOutRestSyncFileindexObj();
                obj.fileobj.filenamefull = fileobj.filenamefull;
                obj.fileobj.parentpath = fileobj.parentpath;
                obj.fileobj.filename = fileobj.filename;
                obj.fileobj.fileext = fileobj.fileext;
                obj.fileobj.filesize = fileobj.filesize;
                obj.fileobj.filetype = fileobj.filetype;
                obj.fileobj.fromuserid = fileobj.fromuserid;
                obj.fileobj.isdirectory = fileobj.isdirectory;
                // The same four date conversions repeat in the loop below, so a change to the
                // format must be made in both places.
                obj.fileobj.lastwritetimeutc = DateTimeUtil.ToStr(fileobj.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                obj.fileobj.creationtimeutc = DateTimeUtil.ToStr(fileobj.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                // ddate is the only nullable date on FileVO.
                obj.fileobj.ddate = DateTimeUtil.ToStr(fileobj.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                obj.fileobj.udate = DateTimeUtil.ToStr(fileobj.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
            }
            // An empty filevos yields an empty vos list rather than null, and entries keep the
            // caller's order.
            obj.vos = new List<ApiOutRestSyncFileindexObj>();
            foreach(FileVO f in filevos)
            {
                ApiOutRestSyncFileindexObj l = new ApiOutRestSyncFileindexObj();
                l.filenamefull = f.filenamefull;
                l.parentpath = f.parentpath;
                l.filename = f.filename;
                l.fileext = f.fileext;
                l.filesize = f.filesize;
                l.filetype = f.filetype;
                l.fromuserid = f.fromuserid;
                l.isdirectory = f.isdirectory;
                l.lastwritetimeutc = DateTimeUtil.ToStr(f.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.creationtimeutc = DateTimeUtil.ToStr(f.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                obj.vos.Add(l);
            }
        }
    }
}
