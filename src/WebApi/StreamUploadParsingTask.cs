/*
 * Handles one multipart upload read from a request stream, either a profile image or a file or
 * photo-library entry, depending on the "filetype" form parameter. PerformTask attaches the parser
 * callbacks, and PerformParser then drives them. Form parameters are copied into fields as they
 * arrive. The first file chunk authenticates the caller and runs the matching start step. Each
 * "raw" chunk goes into an in-memory buffer for a profile image, or into a file on disk otherwise.
 * When the stream closes, the matching end step runs. The caller reads the outcome through
 * getApiOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Utils;
using HttpMultipartParser;
using System.IO;
using System.Runtime.InteropServices;
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using EmbedIO.Files;
using EmbedIO.Sessions;
using NLog;

namespace IxdaLin.WebApi
{
    class StreamUploadParsingTask
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Codes compared against the "filetype" form parameter to choose between the profile-image
        /// path ("1") and the file path ("2" and "3" share it; they differ only in how an existing
        /// file is handled).
        /// </summary>
        public static String UPLOAD_FILETYPE_PROFILEIMG = "1";
        public static String UPLOAD_FILETYPE_FILE = "2";
        public static String UPLOAD_FILETYPE_PHOTOLIB = "3";

        StreamingMultipartFormDataParser parser;
        Stream inputStream;
        /// <summary>
        /// Holds the whole profile image in memory; it is created only for an "add" action. While
        /// it is non-null, chunks go here instead of to fstream.
        /// </summary>
        MemoryStream mstream;
        MemoryStream mthustream;
        /// <summary>
        /// The open target file for a file or photo-library upload; it stays null when the request
        /// was refused before the write started.
        /// </summary>
        FileStream fstream;
        FileStream fthustream;
        /// <summary>
        /// Null until some step decides the answer; HandleUploadFileEnd relies on that null to tell
        /// a refused upload from one still in progress.
        /// </summary>
        ApiOutRestFileUploadFile apiOut;

        /// <summary>
        /// Values copied from the form by ParseParam; filenamefull can be replaced by an alternate
        /// path in HandleUploadFileStart.
        /// </summary>
        string did;
        string filenamefull;
        string ext;
        string token;
        string filetype;
        string size_raw;
        string action;
        Userauth userauth;

        /// <summary>
        /// Makes HandleParameters run only once, on the first file chunk. Parameters placed after
        /// the file part are stored but never checked.
        /// </summary>
        bool paramProcessed = false;
        bool fimgProcessed = false;

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Only keeps the stream; nothing is read until PerformTask and then PerformParser are
        /// called.
        /// </summary>
        public StreamUploadParsingTask(Stream istream)
        {
            inputStream = istream;
        }
        /// <summary>
        /// Returns null if no step has produced an answer yet.
        /// </summary>
        public ApiOutRestFileUploadFile getApiOut(){
            return apiOut;
        }

        /// <summary>
        /// Cleanup for an aborted upload. The streams are closed first so the file handle is
        /// released before the partial file is deleted. Failures are logged and not thrown.
        /// </summary>
        public void deleteUnfinishedUploadFile()
        {
            try
            {
                if (fstream != null)
                {
                    fstream.Close();
                }
                if (mstream != null)
                {
                    mstream.Close();
                }
                if (filenamefull != null)
                {
                    FileInfo fileInfo = new FileInfo(filenamefull);
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }
        /// <summary>
        /// Undoes the uploading markers set by HandleUploadFileStart. It does nothing when no user
        /// was authenticated.
        /// </summary>
        public void resetClientStatus()
        {
            try
            {
                if (userauth != null)
                {
                    logger.Debug("resetClientStatus for " + userauth.userid + "," + userauth.did);
                    FileimgHelper.Instance.RemoveUploadingFile(filenamefull);
                    ClientStatusManager.Instance.setUploadingfile(userauth.userid, userauth.did, false);
                }
                else
                {
                    logger.Debug("userauth is null");
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// Registers the handlers only. PerformParser must be called afterwards to read the stream.
        /// </summary>
        public void PerformTask()
        {
            parser = new StreamingMultipartFormDataParser(inputStream);

            parser.ParameterHandler += parameter =>
            {
                ParseParam(parameter);
            };

            parser.FileHandler += HandleFile;
            parser.StreamClosedHandler += HandleStreamClose;
        }
        /// <summary>
        /// Reads the stream and fires the registered handlers. A parse error is only logged, so
        /// apiOut keeps whatever value it had at that point.
        /// </summary>
        public void PerformParser()
        {
            try
            {
                parser.Run();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// Runs the end step that matches the filetype. For an unknown filetype nothing runs here,
        /// because HandleParameters already answered BAD_REQUEST.
        /// </summary>
        public void HandleStreamClose()
        {
            logger.Debug("handleStreamClose");
            if (fstream != null)
            {
                fstream.Close(); // the whole file is on disk before it is recorded and thumbnailed
            }
            if (String.Equals(filetype, UPLOAD_FILETYPE_PROFILEIMG))
            {
                HandleUploadProfileImgEnd();
            }
            else if (String.Equals(filetype, UPLOAD_FILETYPE_FILE) || String.Equals(filetype, UPLOAD_FILETYPE_PHOTOLIB))
            {
                HandleUploadFileEnd();
            }
            if (mstream != null)
            {
                mstream.Close();
            }
        }


        /// <summary>
        /// The flag is set before anything else, so a failure here is not retried on later chunks.
        /// The device id and token pick the user; an unknown filetype gets BAD_REQUEST and opens no
        /// stream, so later chunks are discarded.
        /// </summary>
        public void HandleParameters()
        {
            paramProcessed = true;
            try
            {
                UserBusiness ubiz = new UserBusiness();
                userauth = ubiz.GetUserauth(did, token);

                if (userauth == null)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return;
                }

                logger.Debug("HandleParameters: " + did + "," + filetype + "," + filetype + "," + action + "," + ext);
                FileBusiness fbiz = new FileBusiness();
                if (String.Equals(filetype, UPLOAD_FILETYPE_PROFILEIMG))
                {
                    HandleUploadProfileImgStart();
                }
                else if (String.Equals(filetype, UPLOAD_FILETYPE_FILE) || String.Equals(filetype, UPLOAD_FILETYPE_PHOTOLIB))
                {
                    HandleUploadFileStart();
                }
                else
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
            }
        }

        /// <summary>
        /// Called once per chunk, where bytes is how much of buffer is valid. Only the part named
        /// "raw" is kept, and mstream wins over fstream. When neither stream was opened, for
        /// example after a refusal, chunks are dropped but the parser still reads to the end. An
        /// ArgumentException skips that chunk.
        /// </summary>
        public void HandleFile(String name, string fileName, string contentType, string contentDisposition, byte[] buffer, int bytes, int partNumber, IDictionary<string, string> additionalProperties)
        {
            if (!paramProcessed)
            {
                HandleParameters();
            }
            if (mstream != null && String.Equals(name, "raw"))
            {
                try
                {
                    mstream.Write(buffer, 0, bytes);
                }
                catch (ArgumentException exc)
                {
                    logger.Debug(exc);
                }
            }
            else if (fstream != null && String.Equals(name, "raw"))
            {
                try
                {
                    fstream.Write(buffer, 0, bytes);
                }
                catch (ArgumentException exc)
                {
                    logger.Debug(exc);
                }
            }
        }

        /// <summary>
        /// The token is masked in the log. Unknown names are ignored, and a repeated name
        /// overwrites the earlier value.
        /// </summary>
        public void ParseParam(ParameterPart parameter)
        {
            logger.Debug(parameter.Name + ", " + (String.Equals(parameter.Name, "token") ? "***" : parameter.Data));
            switch (parameter.Name)
            {
                case "did":
                    this.did = parameter.Data;
                    break;
                case "filenamefull":
                    this.filenamefull = parameter.Data;
                    break;
                case "ext":
                    this.ext = parameter.Data;
                    break;
                case "token":
                    this.token = parameter.Data;
                    break;
                case "filetype":
                    this.filetype = parameter.Data;
                    break;
                case "size_raw":
                    this.size_raw = parameter.Data;
                    break;
                case "action":
                    this.action = parameter.Data;
                    break;
            }
        }

        /// <summary>
        /// An "add" action only prepares the memory buffer; the image is stored at stream close. A
        /// "delete" action completes here and answers OK with udate set and idate null. For a
        /// delete, the end step finds mstream null, so that answer is kept. Any other action gets
        /// BAD_REQUEST.
        /// </summary>
        public void HandleUploadProfileImgStart()
        {
            try
            {
                logger.Debug("HandleUploadProfileImgStart...");
                UserBusiness ubiz = new UserBusiness();
                if (userauth == null)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return;
                }
                if (String.Equals(action, FileBusiness.UPLOAD_ACTION_ADD))
                {
                    logger.Debug("ApiOutRestFileUploadFile saving...");
                    mstream = new MemoryStream();
                }
                else if (String.Equals(action, FileBusiness.UPLOAD_ACTION_DELETE))
                {
                    DateTime now = DateTime.UtcNow;
                    ubiz.DeleteUservoimg(userauth.userid, now);
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_OK;
                    apiOut.rdesc = ApiOut.RDESC_OK;
                    apiOut.udate = DateTimeUtil.ToStr(now, "yyyy-MM-dd'T'HH:mm:ss.fff");
                    apiOut.idate = null;
                }
                else
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
            }
        }
        /// <summary>
        /// Decodes the whole buffer into a bitmap and stores it as "png". The same timestamp is
        /// used for both udate and idate. An ArgumentException from decoding or storing becomes
        /// BAD_REQUEST; other exceptions are not caught here.
        /// </summary>
        public void HandleUploadProfileImgEnd()
        {
            logger.Debug("HandleUploadProfileImgEnd...");
            if (mstream != null)
            {

                try
                {
                    UserBusiness ubiz = new UserBusiness();
                    if (userauth == null)
                    {
                        return;
                    }

                    System.Drawing.Bitmap image = ImageUtil.GetImageFromByteArray(mstream.ToArray());

                    DateTime now = DateTime.UtcNow;
                    ubiz.InsertOrUpdateUservoimg(userauth.userid, "png", now, image, null);

                    if (image != null)
                    {
                        image.Dispose();
                    }

                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_OK;
                    apiOut.rdesc = ApiOut.RDESC_OK;
                    apiOut.udate = DateTimeUtil.ToStr(now, "yyyy-MM-dd'T'HH:mm:ss.fff");
                    apiOut.idate = DateTimeUtil.ToStr(now, "yyyy-MM-dd'T'HH:mm:ss.fff");
                }
                catch (ArgumentException)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                }
            }
            else
            {
                logger.Error("mstream is null!");
            }
        }

        /// <summary>
        /// Two checks must pass before anything is written. The user needs write rights on the
        /// path, and the path's owner must be either "all" or the user. A refusal leaves fstream
        /// null and apiOut set, so the end step keeps that answer.
        /// </summary>
        public void HandleUploadFileStart()
        {
            try
            {
                logger.Debug("HandleUploadFileStart...");
                UserBusiness ubiz = new UserBusiness();
                if (userauth == null)
                {
                    return;
                }
                FileBusiness fbiz = new FileBusiness();
                if (!fbiz.CheckFileWriteRight(userauth.userid, filenamefull))
                {
                    logger.Error("CheckFileWriteRight failed:" + userauth.userid + "," + filenamefull);
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return;
                }
                string fileUserid = fbiz.GetUseridByPath(filenamefull);
                if (!String.Equals(fileUserid, "all") && !String.Equals(fileUserid, userauth.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + fileUserid + ", userauth:"+userauth.userid);
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return;
                }
                // A plain file upload keeps the previous file by renaming it aside. If that fails,
                // the new data goes to the alternate name from GetDupFilename instead.
                if (filetype == UPLOAD_FILETYPE_FILE)
                {
                    try
                    {
                        fbiz.RenameExistedFile(filenamefull);
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc);
                        string newFilenamefull = fbiz.GetDupFilename(filenamefull);
                        logger.Error("Rename existed file failed! change filepath:" + filenamefull + ", " + newFilenamefull);
                        filenamefull = newFilenamefull;
                    }
                }
                else if (filetype == UPLOAD_FILETYPE_PHOTOLIB)
                {
                    FileInfo fileInfo = new FileInfo(filenamefull);
                    if (fileInfo.Exists)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (Exception exc)
                        {
                            logger.Error(exc);
                            string newFilenamefull = fbiz.GetDupFilename(filenamefull);
                            logger.Error("Delete file failed! change filepath:" + filenamefull + ", " + newFilenamefull);
                            filenamefull = newFilenamefull;
                        }
                    }
                }

                string parentFolderPath = Path.GetDirectoryName(filenamefull);
                logger.Debug("parentFolderPath:" + parentFolderPath);
                // Creates any missing parent folders; an existing folder is left as it is.
                Directory.CreateDirectory(parentFolderPath);
                // FileMode.Create truncates a file that still exists at this path.
                fstream = new FileStream(filenamefull, FileMode.Create, FileAccess.Write);
                // Both markers stay set until HandleUploadFileEnd or resetClientStatus clears
                // them.
                FileimgHelper.Instance.AddUploadingFile(filenamefull);
                ClientStatusManager.Instance.setUploadingfile(userauth.userid, userauth.did, true);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                if (fstream != null)
                {
                    fstream.Close();
                }
                FileimgHelper.Instance.RemoveUploadingFile(filenamefull);
                ClientStatusManager.Instance.setUploadingfile(userauth.userid, userauth.did, false);
            }
        }
        /// <summary>
        /// Records the finished file through InsertOrUpdateFileVO. If its extension is an image
        /// type, it also ensures a Fileimg row exists and generates a thumbnail. It answers OK and
        /// then clears the uploading markers.
        /// </summary>
        public void HandleUploadFileEnd()
        {
            try
            {
                logger.Debug("HandleUploadFileEnd:" + filenamefull);
                if (apiOut != null)
                {
                    return; // refused at the start: that answer stands
                }
                if (fstream == null)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                    return; // no file part came, so nothing was checked or written
                }
                // Without a user id, no file record or thumbnail is made, but the answer is still
                // OK.
                if (userauth != null && !String.IsNullOrEmpty(userauth.userid))
                {
                    FileBusiness fbiz = new FileBusiness();
                    FileVO filevo = fbiz.InsertOrUpdateFileVO(filenamefull, 0, userauth.userid);
                    FileimgDAO fimgDAO = new FileimgDAO();
                    if (filevo != null)
                    {
                        logger.Debug("HandleUploadFileEnd ext:" + filevo.fileext);
                        if (ImageUtil.IsImgFile(filevo.fileext))
                        {
                            Fileimg fileimg = fimgDAO.GetFileimg(filenamefull);
                            // A new row starts with idate null. An existing row is reused as it
                            // is, and its thumbnail is generated again.
                            if (fileimg == null)
                            {
                                logger.Debug("HandleUploadFileEnd create fileimg");
                                fileimg = new Fileimg();
                                fileimg.filenamefull = filenamefull;
                                fileimg.ext = filevo.fileext;
                                fileimg.idate = null;
                                fileimg.ddate = filevo.ddate;
                                fileimg.udate = filevo.udate;
                                fileimg.cdate = filevo.cdate;
                                fimgDAO.InsertFileimg(fileimg);
                            }
                            FileimgHelper.Instance.GenerateFileThumb(fileimg);
                        }
                    }
                    else
                    {
                        logger.Error("filevo is null");
                    }
                }
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
                fimgProcessed = true;
                FileimgHelper.Instance.RemoveUploadingFile(filenamefull);
                ClientStatusManager.Instance.setUploadingfile(userauth.userid, userauth.did, false);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                FileimgHelper.Instance.RemoveUploadingFile(filenamefull);
                ClientStatusManager.Instance.setUploadingfile(userauth.userid, userauth.did, false);
            }
        }
    }
}
