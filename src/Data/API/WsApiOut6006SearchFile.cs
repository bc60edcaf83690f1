/*
 * Builds the websocket reply to a file search. The caller's paging values and the keyword go into
 * one object, and every matching FileVO becomes a flat entry with its dates as text. Nothing here
 * filters, sorts or checks the paging numbers; they are copied as given.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class WsApiOut6006SearchFile : WsApiOut
    {
        public WsApiOutSearchFilePagingObj obj { get; set; }

        /// <summary>
        /// Replaces obj on every call and fills vos in input order. An empty result still yields an
        /// empty vos list, which clients can tell apart from a missing one; a null list throws at
        /// the foreach.
        /// </summary>
        public void SetObjsFromFilevos(long page_no, long max_result, long page_count, long row_count, string keyword, List<FileVO> filevos)
        {
            obj = new WsApiOutSearchFilePagingObj();
            obj.page_no = page_no;
            obj.max_result = max_result;
            obj.page_count = page_count;
            obj.row_count = row_count;
            // The keyword goes back to the client in the place where the listing reply puts the
            // parent path.
            obj.keyword = keyword;

            obj.vos = new List<WsApiOutSearchFileObj>();
            foreach (FileVO f in filevos)
            {
                WsApiOutSearchFileObj l = new WsApiOutSearchFileObj();

                l.filenamefull = f.filenamefull;
                l.parentpath = f.parentpath;
                l.filename = f.filename;
                l.fileext = f.fileext;
                l.filesize = f.filesize;
                l.filetype = f.filetype;
                l.fromuserid = f.fromuserid;
                l.isdirectory = f.isdirectory;
                // Same text pattern as the listing reply: date, T, and time to milliseconds,
                // without a zone.
                l.lastwritetimeutc = DateTimeUtil.ToStr(f.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.creationtimeutc = DateTimeUtil.ToStr(f.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");

                obj.vos.Add(l);
            }
        }

        /// <summary>
        /// Paging block for search results; its fields match the listing reply's except keyword.
        /// </summary>
        public class WsApiOutSearchFilePagingObj
        {
            public long max_result { get; set; }
            public long page_count { get; set; }
            public long page_no { get; set; }
            public long row_count { get; set; }
            public string keyword { get; set; }
            public List<WsApiOutSearchFileObj> vos { get; set; }
        }

        public class WsApiOutSearchFileObj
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
    }
}
