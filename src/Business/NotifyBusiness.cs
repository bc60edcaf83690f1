/*
 * Builds, stores and delivers notices about account changes, file shares and watched file changes,
 * and serves them back to clients that sync. Each Send method fills a NotifyMsg with a numeric
 * msgid, fallback text holding {name} placeholders and key/value pairs. It serializes that to JSON
 * inside a Notify row stamped with UTC time, inserts the row through NotifyDAO, renders the text
 * with ConvertNotifyMsg, pushes it through NotificationSenderManager to everyone or to one user,
 * and then signals WebsocketBusiness so connected clients refresh. RestSyncNotify is the read
 * side: it resolves the device token to a user, then returns that user's notices newer than a
 * given date, either all at once or as one page with row and page counts. Because the msgid is
 * stored in the JSON, ConvertNotifyMsg looks the template up again in the current UI culture
 * rather than relying on the text saved at send time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using Newtonsoft.Json;
using IxdaLin.Properties;

using IxdaLin.Data.Database;
using IxdaLin.Data.API;
using IxdaLin.Dao;
using IxdaLin.Manager;
using IxdaLin.Data;

namespace IxdaLin.Business
{
    /// <summary>
    /// Holds no instance fields; every DAO and business object it uses is created inside the call
    /// that needs it, so an instance can be created per request.
    /// </summary>
    public class NotifyBusiness
    {
        /// <summary>
        /// Index equals msgid: entry 1 is for msgid 1 and entry 21 for msgid 21, and index 0 is
        /// empty so a default msgid of 0 never maps to a template. Each entry is a resource key in
        /// strings that ConvertNotifyMsg looks up by name. A new message type must be appended at
        /// the index of its new msgid. Reordering entries would change how already stored notices
        /// render.
        /// </summary>
        public static readonly string[] MSG_TEMPLATES = new string[]
        {
            "",
            "NotifyID_001_AccountCreated",
            "NotifyID_002_AccountUpdated",
            "NotifyID_003_AccountDeleted",
            "NotifyID_004_ShareFileAdd",
            "NotifyID_005_ShareFileDelete",
            "NotifyID_006_ShareFileDeleteByTarget",
            "NotifyID_007_FileAdd",
            "NotifyID_008_FileChanged",
            "NotifyID_009_FileDeleted",
            "NotifyID_010_FileRenamed",
            "NotifyID_011_FilesUpdated",
            "NotifyID_012_PublicFileAdd",
            "NotifyID_013_PublicFileChanged",
            "NotifyID_014_PublicFileDeleted",
            "NotifyID_015_PublicFileRenamed",
            "NotifyID_016_PublicFilesUpdated",
            "NotifyID_017_SharedFileAdd",
            "NotifyID_018_SharedFileChanged",
            "NotifyID_019_SharedFileDeleted",
            "NotifyID_020_SharedFileRenamed",
            "NotifyID_021_SharedFilesUpdated"
        };

        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Always returns an object and never throws: an unknown device/token pair gives the
        /// unauthorized code, and any exception gives a fresh object carrying only the
        /// unexpected-error code.
        /// </summary>
        public ApiOutRestSyncNotify RestSyncNotify(ApiInRestSyncNotify apiIn)
        {
            ApiOutRestSyncNotify apiOut = new ApiOutRestSyncNotify();

            try
            {
                UserBusiness userbiz = new UserBusiness();
                // The user id used by every later query comes from this lookup, not from the
                // request, so a client can only read notices visible to its own token.
                Userauth userauth = userbiz.GetUserauth(apiIn.did, apiIn.token);
                if(userauth == null)
                {
                    // Invalid access-token
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                //
                // 날짜 변환 처리
                //

                DateTime syncnotifydate = DateTime.MinValue;
                // An empty or unparsable date falls back to DateTime.MinValue, which makes the
                // sync return every notice of the user. Convert.ToDateTime parses with the
                // server's current culture.
                if(!string.IsNullOrEmpty(apiIn.syncnotifydate))
                {
                    try
                    {
                        syncnotifydate = Convert.ToDateTime(apiIn.syncnotifydate);
                        logger.Debug(syncnotifydate);
                    }
                    catch (FormatException fe)
                    {
                        // Only FormatException is caught here; any other exception from the
                        // conversion reaches the outer handler and fails the whole request.
                        syncnotifydate = DateTime.MinValue;
                        logger.Error(fe);
                    }
                }

                //
                // 전체 리스트
                //
                logger.Debug(string.Format("page_no:{0}", apiIn.page_no));
                logger.Debug(string.Format("max_result:{0}", apiIn.max_result));
                logger.Debug(string.Format("row_count:{0}", apiIn.row_count));
                logger.Debug(string.Format("page_count:{0}", apiIn.page_count));

                NotifyDAO notifyDao = new NotifyDAO();
                
                // page_no and max_result both zero mean "no paging": every notice of the user
                // (addressed to everyone, to the user or from the user) newer than syncnotifydate
                // is returned in one list, and no counts are computed.
                if(apiIn.page_no == 0  && apiIn.max_result ==0)
                {
                    List<Notify> notifyList = notifyDao.GetNewNotify(syncnotifydate, userauth.userid);
                    // The unpaged branch returns before any count is computed, so the paging
                    // fields of the output stay at whatever ApiOutRestSyncNotify defaults to.
                    apiOut.SetObjsFromNotifyList(notifyList);
                    apiOut.rcode = ApiOut.RCODE_OK;
                    apiOut.rdesc = ApiOut.RDESC_OK;
                    return apiOut;
                }

                //
                // 카운트 및 페이징 리스트
                //

                long pageNo = (apiIn.page_no > 0) ? apiIn.page_no : 1;
                // Zero or negative values are raised to 1, so page_no 0 with max_result 20 reads
                // page 1, and page_no 3 with max_result 0 reads a single row, the third one.
                long pageSize = (apiIn.max_result > 0) ? apiIn.max_result : 1;
            
                // Page numbers are 1-based: page 3 with page size 20 gives offset 40 and limit 20,
                // which is rows 41 to 60 in the DAO's order.
                long pageOffset = (pageNo - 1) * pageSize;
                long pageLimit = pageSize;

                logger.Debug(string.Format("offset:{0}, limit:{1}", pageOffset, pageLimit));

                // -1 acts as the "not known yet" marker on both sides: a client sends a negative
                // row_count or page_count to ask the server to compute it.
                long rowCount = -1;
                long pageCount = -1;

                // Counts the client already holds are echoed back as given, so only the first page
                // request needs to run the count query.
                if (apiIn.row_count < 0 )
                {
                    // client does NOT have the row_count
                    rowCount = notifyDao.GetNewNotifyCount(syncnotifydate, userauth.userid);
                    logger.Debug(string.Format("GetNewNotifyCount:{0}", rowCount));
                    // Division is done in decimal before rounding up. For example, 45 rows with
                    // page size 20 gives 2.25, so 3 pages; 40 rows gives exactly 2; and 0 rows
                    // gives 0 pages.
                    pageCount = System.Convert.ToInt64(Math.Ceiling((decimal)rowCount / pageSize));
                }
                else
                {
                    // client HAS row_count
                    rowCount = apiIn.row_count;

                    if (apiIn.page_count < 0)
                    {
                        // client HAS row_count but NOT page_count
                        pageCount = System.Convert.ToInt64(Math.Ceiling((decimal)rowCount / pageSize));
                    }
                    else
                    {
                        // client HAS both row_count and page_count
                        pageCount = apiIn.page_count;
                    }
                }

                // The same date and user filter as the count query is used here, so rowCount and
                // the rows on each page describe the same set of notices.
                List<Notify> allNotifyList = notifyDao.GetNewNotify(syncnotifydate, userauth.userid, pageLimit, pageOffset);
                // The requested page number and size are passed back together with the counts, so
                // the client can send them unchanged on its next request.
                apiOut.SetPagingObjsFromNotifyList(pageNo, pageSize, pageCount, rowCount, allNotifyList);
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;

            }
            catch (Exception e)
            {
                logger.Error(e);
                // The object is replaced rather than reused, so a list or counts filled before the
                // failure are not returned alongside the error code.
                apiOut = new ApiOutRestSyncNotify();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;

            }

            return apiOut;



        }

        /// <summary>
        /// Renders a stored notice to display text. The stored fallback text is the starting point.
        /// If msgid has a template, the resource text for the current UI culture replaces it, but
        /// only when that resource is non-empty. Then every {name} placeholder is filled from the
        /// key list.
        /// </summary>
        public string ConvertNotifyMsg(Notify notify)
        {
            string retMsg = "";
            // Parse errors propagate to the caller. In the Send methods this happens after
            // InsertNotify, so the row is already stored when rendering fails.
            NotifyMsg deNotifyMsg = JsonConvert.DeserializeObject<NotifyMsg>(notify.msg);
            retMsg = deNotifyMsg.msg;

            // msgid 0, negative values and anything from 22 up skip the lookup and keep the text
            // that was stored when the notice was created.
            if(deNotifyMsg.msgid >= 1 && deNotifyMsg.msgid < MSG_TEMPLATES.Length)
            {
                string template = MSG_TEMPLATES[deNotifyMsg.msgid];
                string newMsg = strings.ResourceManager.GetString(template);
                if (!string.IsNullOrEmpty(newMsg))
                {
                    retMsg = newMsg;
                }

            }


            // Keys are applied in the order they were added. A placeholder with no matching key
            // stays in the text with its braces.
            foreach (NotifyMsg.NotifyKeyMap key in deNotifyMsg.keys)
            {

                string keyval = key.val;
                // Only a key named "timeunit" is translated, and only the exact values hour,
                // minute and second. Any other value, including the empty one written when no
                // cloud PC record exists, is inserted unchanged.
                if (string.Equals("timeunit", key.name))
                {
                    if (string.Equals(key.val, "hour"))
                    {
                        keyval = strings.timeunit_hour;
                    }
                    else if (string.Equals(key.val, "minute"))
                    {
                        keyval = strings.timeunit_minute;

                    }
                    else if (string.Equals(key.val, "second"))
                    {
                        keyval = strings.timeunit_second;
                    }
                }
                // Replace swaps every occurrence of the placeholder. A null value, such as a user
                // with no note, removes the placeholder because Replace treats a null replacement
                // as empty.
                retMsg = retMsg.Replace("{" + key.name + "}", keyval);
            }

            return retMsg;
        }

        /// <summary>
        /// All three account notices follow the same order: build the message, insert the row, push
        /// to all users, then send the websocket refresh. Sender and recipient fields are left
        /// empty because the notice is not addressed to one user.
        /// </summary>
        public void SendAccountCreatedNotify(Uservo uservo)
        {
            Notify notify = new Notify();
            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = "";
            notify.tousername = "";

            NotifyMsg nMsg = new NotifyMsg();
            // msgid 1 ties this notice to MSG_TEMPLATES[1]. The text set on the next line is the
            // fallback in the sender's UI culture, used when the template lookup finds nothing.
            nMsg.msgid = 1;
            nMsg.msg = strings.NotifyID_001_AccountCreated;
            nMsg.AddKeyVal("userid", uservo.userid);
            nMsg.AddKeyVal("username", uservo.username);
            // The key names must match the placeholders in the resource text exactly, including
            // case, because ConvertNotifyMsg replaces them with an ordinal string match.
            nMsg.AddKeyVal("note", uservo.note);

            notify.msg = JsonConvert.SerializeObject(nMsg);
            // cdate is the time RestSyncNotify compares against the client's syncnotifydate when
            // it selects new notices.
            notify.cdate = DateTime.UtcNow;

            // The row is stored before anything is pushed, so a client that syncs after receiving
            // the push finds the notice.
            InsertNotify(notify);

            // The push carries the raw JSON alongside the rendered text, so a receiver can render
            // the notice again in its own language.
            var nObj = new
            {
                notifymsg = notify.msg
            };

            string notifyText = ConvertNotifyMsg(notify);
            // For account notices the application name is passed in the slot where the file-change
            // methods pass the cloud PC name.
            NotificationSenderManager.Instance.SendNotifyToAll(notifyText, Resources.AppName, nObj);

            // websocket to all users
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdated();
        }

        /// <summary>
        /// Same sequence as the account-created notice; only msgid 2 and its fallback text differ.
        /// </summary>
        public void SendAccountUpdatedNotify(Uservo uservo)
        {
            Notify notify = new Notify();
            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = "";
            notify.tousername = "";

            NotifyMsg nMsg = new NotifyMsg();
            nMsg.msgid = 2;
            nMsg.msg = strings.NotifyID_002_AccountUpdated;
            nMsg.AddKeyVal("userid", uservo.userid);
            nMsg.AddKeyVal("username", uservo.username);
            nMsg.AddKeyVal("note", uservo.note);

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;

            InsertNotify(notify);

            var nObj = new
            {
                notifymsg = notify.msg
            };

            string notifyText = ConvertNotifyMsg(notify);
            NotificationSenderManager.Instance.SendNotifyToAll(notifyText, Resources.AppName, nObj);

            // websocket to all users
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdated();

        }
        /// <summary>
        /// Same sequence as the account-created notice; only msgid 3 and its fallback text differ.
        /// </summary>
        public void SendAccountDeletedNotify(Uservo uservo)
        {
            Notify notify = new Notify();
            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = "";
            notify.tousername = "";

            NotifyMsg nMsg = new NotifyMsg();
            nMsg.msgid = 3;
            nMsg.msg = strings.NotifyID_003_AccountDeleted;
            nMsg.AddKeyVal("userid", uservo.userid);
            nMsg.AddKeyVal("username", uservo.username);
            nMsg.AddKeyVal("note", uservo.note);

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;

            InsertNotify(notify);

            var nObj = new
            {
                notifymsg = notify.msg
            };

            string notifyText = ConvertNotifyMsg(notify);
            NotificationSenderManager.Instance.SendNotifyToAll(notifyText, Resources.AppName, nObj);

            // websocket to all users
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdated();
        }

        /// <summary>
        /// Both user ids must resolve to users, because the usernames are read without a null
        /// check. In contrast, the file-change builders fall back to the user id when the user is
        /// missing.
        /// </summary>
        public void SendSharefileNotify(string fromuserid, string touserid, string filename, int action, string apiSenderUserid)
        {
            UservoDAO uservoDao = new UservoDAO();
            Uservo fromUser = uservoDao.getUservoByUserid(fromuserid);
            Uservo toUser = uservoDao.getUservoByUserid(touserid);

            // A null result means the recipient of a share removed it themselves. In that case
            // nothing is stored or pushed, and no websocket refresh is sent to either user.
            NotifyMsg nMsg = CreateSharefileNotifyMsg(fromuserid, touserid, fromUser.username, toUser.username, filename, action, apiSenderUserid);
            if (nMsg == null)
            {
                // 삭제 요청을 한 사람에게는 보내지 않음
                return;
            }
            // The two users are looked up again inside CreateSharefileNotify to fill the names on
            // the row; the message already holds the names looked up above.
            Notify notify = CreateSharefileNotify(fromuserid, touserid, filename, action, nMsg);

            InsertNotify(notify);

            // Unlike the account payload, this one also carries both user ids and names, so the
            // receiver can tell who shared the file with whom.
            var nObj = new
            {
                fromusername = fromUser.username,
                tousername = toUser.username,
                fromuserid = fromuserid,
                touserid = touserid,
                notifymsg = notify.msg
            };

            string notifyTouser = touserid;
            string notifyText = ConvertNotifyMsg(notify);
            if(action == WebsocketBusiness.SHARE_FILE_ACTION_DELETE && string.Equals(apiSenderUserid, touserid ))
            {
                notifyTouser = fromuserid;
            }
            NotificationSenderManager.Instance.SendNotifyToUser(notifyTouser, notifyText, Resources.AppName, nObj);

            // websocket to related users
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            // Both sides of the share are refreshed, because the share appears in the lists of
            // both the sharer and the recipient.
            websocketBiz.NotifyUpdatedForUsers(new List<string>(new string[] { fromuserid, touserid }));

        }

        /// <summary>
        /// Any action value other than SHARE_FILE_ACTION_DELETE is treated as an add and gets msgid
        /// 4. A delete gets msgid 5, unless the caller is the recipient, in which case the method
        /// returns null.
        /// </summary>
        private NotifyMsg CreateSharefileNotifyMsg(string fromuserid, string touserid, string fromusername, string tousername, string filename, int action, string apiSenderUserid)
        {
            NotifyMsg nMsg = new NotifyMsg();

            if (action == WebsocketBusiness.SHARE_FILE_ACTION_DELETE)
            {
                if (string.Equals(apiSenderUserid, touserid))
                {
                    // 삭제 요청을 한사람에게는 삭제 메시지는 보내지 않아도 된다.
                    return null;
                }

                nMsg.msg = strings.NotifyID_005_ShareFileDelete;
                nMsg.msgid = 5;
            }
            else
            {
                nMsg.msg = strings.NotifyID_004_ShareFileAdd;
                nMsg.msgid = 4;
            }
            // The same three keys are added for both actions, so either template can use any of
            // these placeholders.
            nMsg.AddKeyVal("fromusername", fromusername);
            nMsg.AddKeyVal("tousername", tousername);
            nMsg.AddKeyVal("filename", filename);
            return nMsg;
        }

        /// <summary>
        /// Builds the row but does not insert it. The caller decides whether to store it, and in
        /// what order relative to the push.
        /// </summary>
        public Notify CreateSharefileNotify(string fromuserid, string touserid, string filename, int action, NotifyMsg notifyMsg)
        {
            Notify notify = new Notify();
            UservoDAO uservoDao = new UservoDAO();
            Uservo fromUser = uservoDao.getUservoByUserid(fromuserid);
            Uservo toUser = uservoDao.getUservoByUserid(touserid);

            notify.fromusername = fromUser.username;
            notify.fromuserid = fromuserid;
            notify.touserid = touserid;
            notify.tousername = toUser.username;

            notify.msg = JsonConvert.SerializeObject(notifyMsg);
            notify.cdate = DateTime.UtcNow;

            return notify;
        }

        /// <summary>
        /// With several events a single summary notice (msgid 11) is written instead of one notice
        /// per file. With one event, the per-event wording is used. An empty list returns before
        /// anything is stored or sent.
        /// </summary>
        public void SendFileChangedNotify(string userid, List<FileChangedEvent> felist)
        {
            Notify notify;
            if (felist.Count > 1)
            {
                notify = CreateFileChangedNotify(userid, felist);
                InsertNotify(notify);

            }
            else if (felist.Count == 1)
            {
                notify = CreateFileChangedNotify(userid, felist[0]);
                InsertNotify(notify);
            }
            else
            {
                return;
            }

            var nObj = new
            {
                fromusername = "",
                tousername = notify.tousername,
                fromuserid = "",
                touserid = userid,
                notifymsg = notify.msg
            };

            String notifyText = ConvertNotifyMsg(notify);

            // The cloud PC name is used as the push's second argument. It stays empty when
            // GetCloudpc returns null or when the record has a null name.
            string cloudpcname = "";
            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                cloudpcname = cloudpc.cloudpcname;
            }

            NotificationSenderManager.Instance.SendNotifyToUser(userid, notifyText, cloudpcname ?? "", nObj);

            // websocket to the user
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdatedForUsers(new List<string>(new string[] { userid }));
        }

        /// <summary>
        /// Public-folder changes are broadcast: the row has no recipient, the push goes to all
        /// users, and every websocket client is refreshed.
        /// </summary>
        public void SendPublicFileChangedNotify(List<FileChangedEvent> felist)
        {
            Notify notify;
            if (felist.Count > 1)
            {
                notify = CreatePublicFileChangedNotify(felist);
                InsertNotify(notify);

            }
            else if (felist.Count == 1)
            {
                notify = CreatePublicFileChangedNotify(felist[0]);
                InsertNotify(notify);
            }
            else
            {
                return;
            }

            var nObj = new
            {
                fromusername = "",
                tousername = "",
                fromuserid = "",
                touserid = "",
                notifymsg = notify.msg
            };

            String notifyText = ConvertNotifyMsg(notify);

            string cloudpcname = "";
            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                cloudpcname = cloudpc.cloudpcname;
            }

            NotificationSenderManager.Instance.SendNotifyToAll(notifyText, cloudpcname ?? "", nObj);

            // websocket to all users
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdated();
        }

        /// <summary>
        /// Same flow as SendFileChangedNotify, but it uses the shared-file messages (msgid 17 to
        /// 21) for the given user.
        /// </summary>
        public void SendSharedFileChangedNotify(string userid, List<FileChangedEvent> felist)
        {
            Notify notify;
            if (felist.Count > 1)
            {
                notify = CreateSharedFileChangedNotify(userid, felist);
                InsertNotify(notify);

            }
            else if (felist.Count == 1)
            {
                notify = CreateSharedFileChangedNotify(userid, felist[0]);
                InsertNotify(notify);
            }
            else
            {
                return;
            }

            var nObj = new
            {
                fromusername = "",
                tousername = notify.tousername,
                fromuserid = "",
                touserid = userid,
                notifymsg = notify.msg
            };

            String notifyText = ConvertNotifyMsg(notify);

            string cloudpcname = "";
            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                cloudpcname = cloudpc.cloudpcname;
            }
            NotificationSenderManager.Instance.SendNotifyToUser(userid, notifyText, cloudpcname ?? "", nObj);

            // websocket to the user
            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            websocketBiz.NotifyUpdatedForUsers(new List<string>(new string[] { userid }));
        }

        /// <summary>
        /// Turns the cloud PC's notification interval in seconds into the largest whole unit, using
        /// integer division. For example, 7200 gives 2 hour, 5400 gives 1 hour because the
        /// remainder is dropped, 90 gives 1 minute and 45 gives 45 second. Without a cloud PC
        /// record, both values are empty strings.
        /// </summary>
        private Notify CreateFileChangedNotify(string userid, List<FileChangedEvent> felist)
        {
            NotifyMsg nMsg = new NotifyMsg();
            string timeval = "";
            string timeunit = "";

            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                int iTimeval = cloudpc.filenotify_timeinterval;

                if (iTimeval >= 3600)
                {
                    timeunit = "hour";
                    timeval = string.Format("{0}", iTimeval / 3600);
                }
                else if (iTimeval >= 60)
                {
                    timeunit = "minute";
                    timeval = string.Format("{0}", iTimeval / 60);
                }
                else
                {
                    timeunit = "second";
                    timeval = string.Format("{0}", iTimeval);
                }
            }


            nMsg.msg = strings.NotifyID_011_FilesUpdated;
            nMsg.msgid = 11;
            nMsg.AddKeyVal("timeval", timeval);
            nMsg.AddKeyVal("timeunit", timeunit);
            // filecount is the number of events in the batch. Several events on the same file each
            // count.
            nMsg.AddKeyVal("filecount", string.Format("{0}", felist.Count()));

            Notify notify = new Notify();
            UservoDAO uservoDao = new UservoDAO();
            Uservo toUser = uservoDao.getUservoByUserid(userid);

            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = userid;
            // A recipient that cannot be found keeps the notice, with the user id shown in place
            // of the username.
            if (toUser != null)
            {
                notify.tousername = toUser.username;
            }
            else
            {
                notify.tousername = userid;
            }

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;

            return notify;
        }

        /// <summary>
        /// Identical to the list form of CreateFileChangedNotify except for msgid 21 and its
        /// fallback text; the interval conversion must stay in step with that method.
        /// </summary>
        private Notify CreateSharedFileChangedNotify(string userid, List<FileChangedEvent> felist)
        {
            NotifyMsg nMsg = new NotifyMsg();
            string timeval = "";
            string timeunit = "";

            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                int iTimeval = cloudpc.filenotify_timeinterval;

                if (iTimeval >= 3600)
                {
                    timeunit = "hour";
                    timeval = string.Format("{0}", iTimeval / 3600);
                }
                else if (iTimeval >= 60)
                {
                    timeunit = "minute";
                    timeval = string.Format("{0}", iTimeval / 60);
                }
                else
                {
                    timeunit = "second";
                    timeval = string.Format("{0}", iTimeval);
                }
            }

            nMsg.msg = strings.NotifyID_021_SharedFilesUpdated;
            nMsg.msgid = 21;
            nMsg.AddKeyVal("timeval", timeval);
            nMsg.AddKeyVal("timeunit", timeunit);
            nMsg.AddKeyVal("filecount", string.Format("{0}", felist.Count()));

            Notify notify = new Notify();
            UservoDAO uservoDao = new UservoDAO();
            Uservo toUser = uservoDao.getUservoByUserid(userid);

            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = userid;
            if (toUser != null)
            {
                notify.tousername = toUser.username;
            }
            else
            {
                notify.tousername = userid;
            }

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;

            return notify;
        }
 
        /// <summary>
        /// The broadcast summary also carries the cloud PC name as a placeholder value, read from
        /// the same record that supplies the interval.
        /// </summary>
        private Notify CreatePublicFileChangedNotify(List<FileChangedEvent> felist)
        {
            NotifyMsg nMsg = new NotifyMsg();
            string cloudpcname = "";
            string timeval = "";
            string timeunit = "";

            CloudpcBusiness cpcbiz = new CloudpcBusiness();
            Cloudpc cloudpc = cpcbiz.GetCloudpc();
            if (cloudpc != null)
            {
                cloudpcname = cloudpc.cloudpcname;
                int iTimeval = cloudpc.filenotify_timeinterval;

                if (iTimeval >= 3600)
                {
                    timeunit = "hour";
                    timeval = string.Format("{0}", iTimeval / 3600);
                }
                else if (iTimeval >= 60)
                {
                    timeunit = "minute";
                    timeval = string.Format("{0}", iTimeval / 60);
                }
                else
                {
                    timeunit = "second";
                    timeval = string.Format("{0}", iTimeval);
                }
            }

            nMsg.msg = strings.NotifyID_016_PublicFilesUpdated;
            nMsg.msgid = 16;
            nMsg.AddKeyVal("timeval", timeval);
            nMsg.AddKeyVal("timeunit", timeunit);
            nMsg.AddKeyVal("filecount", string.Format("{0}", felist.Count()));
            nMsg.AddKeyVal("cloudpcname", cloudpcname);

            Notify notify = new Notify();
            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = "";
            notify.tousername = "";
            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;

            return notify;
        }

        /// <summary>
        /// A rename stores the old name as filename and the new one as newfilename. The other event
        /// types leave newfilename empty, but the key is still added so the placeholder is removed
        /// when the text is rendered.
        /// </summary>
        private Notify CreateFileChangedNotify(string userid, FileChangedEvent fe)
        {
            string filename = "";
            string newfilename = "";

            NotifyMsg nMsg = new NotifyMsg();
            switch (fe.eventType)
            {
                case FileChangedEvent.EventType.Created:
                    nMsg.msg = strings.NotifyID_007_FileAdd;
                    nMsg.msgid = 7;
                    // GetFileName keeps only the last path segment, so a path ending in
                    // docs\report.txt becomes report.txt, and the folder is not shown in the
                    // message.
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Changed:
                    nMsg.msg = strings.NotifyID_008_FileChanged;
                    nMsg.msgid = 8;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Deleted:
                    nMsg.msg = strings.NotifyID_009_FileDeleted;
                    nMsg.msgid = 9;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Renamed:
                    nMsg.msg = strings.NotifyID_010_FileRenamed;
                    nMsg.msgid = 10;
                    filename = System.IO.Path.GetFileName(fe.oldpath);
                    newfilename = System.IO.Path.GetFileName(fe.path);
                    break;
            }

            nMsg.AddKeyVal("filename", filename);
            nMsg.AddKeyVal("newfilename", newfilename);

            Notify notify = new Notify();
            UservoDAO uservoDao = new UservoDAO();
            Uservo toUser = uservoDao.getUservoByUserid(userid);

            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = userid;
            if (toUser != null)
            {
                notify.tousername = toUser.username;
            }
            else
            {
                notify.tousername = userid;
            }

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;
            return notify;
        }

        /// <summary>
        /// Same mapping as the per-user builder, using msgid 12 to 15, with no recipient set on the
        /// row.
        /// </summary>
        private Notify CreatePublicFileChangedNotify(FileChangedEvent fe)
        {
            string filename = "";
            string newfilename = "";

            NotifyMsg nMsg = new NotifyMsg();
            switch (fe.eventType)
            {
                case FileChangedEvent.EventType.Created:
                    nMsg.msg = strings.NotifyID_012_PublicFileAdd;
                    nMsg.msgid = 12;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Changed:
                    nMsg.msg = strings.NotifyID_013_PublicFileChanged;
                    nMsg.msgid = 13;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Deleted:
                    nMsg.msg = strings.NotifyID_014_PublicFileDeleted;
                    nMsg.msgid = 14;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Renamed:
                    nMsg.msg = strings.NotifyID_015_PublicFileRenamed;
                    nMsg.msgid = 15;
                    filename = System.IO.Path.GetFileName(fe.oldpath);
                    newfilename = System.IO.Path.GetFileName(fe.path);
                    break;

            }

            nMsg.AddKeyVal("filename", filename);
            nMsg.AddKeyVal("newfilename", newfilename);

            Notify notify = new Notify();
            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = "";
            notify.tousername = "";
            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;
            return notify;
        }

        /// <summary>
        /// Same mapping as the per-user builder, using msgid 17 to 20, plus a sharefile key taken
        /// from the event's related share.
        /// </summary>
        private Notify CreateSharedFileChangedNotify(string userid, FileChangedEvent fe)
        {
            string filename = "";
            string newfilename = "";

            NotifyMsg nMsg = new NotifyMsg();
            switch (fe.eventType)
            {
                case FileChangedEvent.EventType.Created:
                    nMsg.msg = strings.NotifyID_017_SharedFileAdd;
                    nMsg.msgid = 17;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Changed:
                    nMsg.msg = strings.NotifyID_018_SharedFileChanged;
                    nMsg.msgid = 18;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Deleted:
                    nMsg.msg = strings.NotifyID_019_SharedFileDeleted;
                    nMsg.msgid = 19;
                    filename = System.IO.Path.GetFileName(fe.path);
                    break;

                case FileChangedEvent.EventType.Renamed:
                    nMsg.msg = strings.NotifyID_020_SharedFileRenamed;
                    nMsg.msgid = 20;
                    filename = System.IO.Path.GetFileName(fe.oldpath);
                    newfilename = System.IO.Path.GetFileName(fe.path);
                    break;

            }

            nMsg.AddKeyVal("filename", filename);
            nMsg.AddKeyVal("newfilename", newfilename);
            // relatedSharefile is passed through as it is. A null value removes the placeholder
            // when the text is rendered.
            nMsg.AddKeyVal("sharefile", fe.relatedSharefile);

            Notify notify = new Notify();
            UservoDAO uservoDao = new UservoDAO();
            Uservo toUser = uservoDao.getUservoByUserid(userid);

            notify.fromusername = "";
            notify.fromuserid = "";
            notify.touserid = userid;
            if (toUser != null)
            {
                notify.tousername = toUser.username;
            }
            else
            {
                notify.tousername = userid;
            }

            notify.msg = JsonConvert.SerializeObject(nMsg);
            notify.cdate = DateTime.UtcNow;
            return notify;
        }

        // Notify

        public long InsertNotify(Notify notify)
        {
            // Returns the id reported by the DAO for the new row. The Send methods in this class
            // ignore the return value.
            long lastInsertId = 0;

            NotifyDAO notifyDao = new NotifyDAO();
            lastInsertId = notifyDao.InsertNotify(notify);

            return lastInsertId;
        }

        /// <summary>
        /// offset is a row offset, not a page number, and it goes to the DAO after the limit. No
        /// user or date filter is applied, unlike RestSyncNotify.
        /// </summary>
        public List<Notify> GetNotifyList(int offset, int pageSize)
        {
            List<Notify> notifyList = null;

            int pageOffset = offset;
            int pageLimit = pageSize;

            NotifyDAO notifyDao = new NotifyDAO();
            notifyList = notifyDao.GetNotifyList(pageLimit, pageOffset);

            return notifyList;
        }

        /// <summary>
        /// The DAO is called with no user or date filter, so this count is meant to go with
        /// GetNotifyList rather than with the per-user sync.
        /// </summary>
        public long GetNotifyCount()
        {
            long rowCount = 0;

            NotifyDAO notifyDao = new NotifyDAO();
            rowCount = notifyDao.GetNotifyListCount();

            return rowCount;
        }

        /// <summary>
        /// Returns the DAO's full list without paging or filtering.
        /// </summary>
        public List<Notify> GetAllNotifyList()
        {
            List<Notify> notifyList = null;

            NotifyDAO notifyDao = new NotifyDAO();
            notifyList = notifyDao.ListNotify();

            return notifyList;
        }

        /// <summary>
        /// Returns the number of removed rows as reported by the DAO.
        /// </summary>
        public long DeleteAllNotify()
        {
            long deletedCount = 0;

            NotifyDAO notifyDAO = new NotifyDAO();
            deletedCount = notifyDAO.DeleteAll();

            return deletedCount;
        }

    }
}
