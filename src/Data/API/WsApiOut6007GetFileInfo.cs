/*
 * Builds the websocket reply describing a single file or folder: one FileVO is copied into a flat
 * object, with its five dates turned into text.
 */
using IxdaLin.Data.Database;
using IxdaLin.Utils;

namespace IxdaLin.Data.API
{
    public class WsApiOut6007GetFileInfo : WsApiOut
    {
        public WsApiOutGetFileInfoObj obj { get; set; }

        /// <summary>
        /// Replaces obj on each call. A null filevo throws at the first field access, so callers
        /// must pass a record.
        /// </summary>
        public void SetObjFromFilevo(FileVO filevo)
        {
            obj = new WsApiOutGetFileInfoObj();

            obj.filenamefull = filevo.filenamefull;
            obj.parentpath = filevo.parentpath;
            obj.filename = filevo.filename;
            obj.fileext = filevo.fileext;
            obj.filesize = filevo.filesize;
            obj.filetype = filevo.filetype;
            obj.fromuserid = filevo.fromuserid;
            obj.isdirectory = filevo.isdirectory;
            obj.lastwritetimeutc = DateTimeUtil.ToStr(filevo.lastwritetimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
            obj.creationtimeutc = DateTimeUtil.ToStr(filevo.creationtimeutc, "yyyy-MM-dd'T'HH:mm:ss.fff");
            obj.ddate = DateTimeUtil.ToStr(filevo.ddate, "yyyy-MM-dd'T'HH:mm:ss.fff");
            obj.udate = DateTimeUtil.ToStr(filevo.udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
            // cdate uses the same millisecond pattern as the other four dates.
            obj.cdate = DateTimeUtil.ToStr(filevo.cdate, "yyyy-MM-dd'T'HH:mm:ss.fff");
        }

        /// <summary>
        /// The file info object; besides the listing fields, it also carries cdate.
        /// </summary>
        public class WsApiOutGetFileInfoObj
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
            public string cdate { get; set; }
        }
    }
}
