/*
 * Builds the websocket reply listing recent files as a plain list, with no paging block, one flat
 * entry per FileVO with dates as text.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    public class WsApiOut6008RecentFile : WsApiOut
    {
        public List<WsApiOutRecentFileObj> objs { get; set; }

        /// <summary>
        /// Creates a new objs list on every call, so a second call replaces the first result. Order
        /// follows the input list, an empty input gives an empty list, and a null input throws at
        /// the foreach.
        /// </summary>
        public void SetObjsFromFilevo(List<FileVO> filevos)
        {
            objs = new List<WsApiOutRecentFileObj>();
            foreach (FileVO f in filevos)
            {
                WsApiOutRecentFileObj l = new WsApiOutRecentFileObj();

                l.filenamefull = f.filenamefull;
                l.parentpath = f.parentpath;
                l.filename = f.filename;
                l.fileext = f.fileext;
                l.filesize = f.filesize;
                l.filetype = f.filetype;
                l.fromuserid = f.fromuserid;
                l.isdirectory = f.isdirectory;
                // The pattern writes the date, a literal T, and the time to milliseconds, with no
                // zone suffix.
                l.lastwritetimeutc = DateTimeUtil.ToStr(f.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.creationtimeutc = DateTimeUtil.ToStr(f.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.ddate = DateTimeUtil.ToStr(f.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                l.udate = DateTimeUtil.ToStr(f.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");

                objs.Add(l);
            }
        }

        /// <summary>
        /// One recent item, with the same fields as a listing entry and no cdate.
        /// </summary>
        public class WsApiOutRecentFileObj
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
