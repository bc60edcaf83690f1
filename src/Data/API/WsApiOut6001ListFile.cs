/*
 * Builds the websocket reply to a folder listing. The paging values and parent path go into one
 * object, and each FileVO becomes a flat entry whose times are text. The caller computes the
 * paging numbers; this code copies them without checking them.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class WsApiOut6001ListFile : WsApiOut
    {
        public WsApiOutFilePagingObj obj { get; set; }

        /// <summary>
        /// Creates a new obj on each call, so earlier results are dropped. Entries keep the input
        /// order, and an empty list gives an empty vos rather than null; a null list throws at the
        /// foreach. All four dates go through DateTimeUtil.ToStr with the same pattern.
        /// </summary>
        public void SetObjsFromFilevos(long page_no, long max_result, long page_count, long row_count, string parentpath, List<FileVO> filevos)
        {
            obj = new WsApiOutFilePagingObj();
            obj.page_no = page_no;
            obj.max_result = max_result;
            obj.page_count = page_count;
            obj.row_count = row_count;
            obj.parentpath = parentpath;

            obj.vos = new List<WsApiOutFileObj>();
            foreach (FileVO f in filevos)
            {
                WsApiOutFileObj l = new WsApiOutFileObj();

                l.filenamefull = f.filenamefull;
                l.parentpath = f.parentpath;
                l.filename = f.filename;
                l.fileext = f.fileext;
                l.filesize = f.filesize;
                l.filetype = f.filetype;
                l.fromuserid = f.fromuserid;
                l.isdirectory = f.isdirectory;
                // The pattern gives the date, a literal T, then the time to three decimals of a
                // second, with no zone suffix.
                l.lastwritetimeutc = DateTimeUtil.ToStr(f.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.creationtimeutc = DateTimeUtil.ToStr(f.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");

                obj.vos.Add(l);
            }
        }

        /// <summary>
        /// The paging block, sent once per reply. Its values are long here, while the request
        /// object holds them as int.
        /// </summary>
        public class WsApiOutFilePagingObj
        {
            public long max_result { get; set; }
            public long page_count { get; set; }
            public long page_no { get; set; }
            public long row_count { get; set; }
            public string parentpath { get; set; }
            public List<WsApiOutFileObj> vos { get; set; }
        }

        /// <summary>
        /// One listed item. Unlike the file info reply, it carries no cdate.
        /// </summary>
        public class WsApiOutFileObj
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
