/*
 * Carries out user account work behind the API layer: password and QR-key login, logout, token
 * renewal, profile and password edits, sync queries, account creation and deletion, and profile
 * images. Each login creates a random GUID, stores it in a userauth row keyed by user and device,
 * and wraps it in an HS256 JWT signed with a resource secret. GetUserauth reverses this, so every
 * token-checked endpoint calls it first and treats null as unauthorized. Each call builds fresh
 * DAO instances, so the class holds no state besides its logger. Many account changes end with
 * WebsocketBusiness.AccountUpdated so that connected clients learn of them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using NLog;
using IxdaLin.Manager;
using IxdaLin.Dao;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using System.Drawing;
using JWT;
using JWT.Serializers;
using JWT.Algorithms;
using System.Diagnostics;

namespace IxdaLin.Business
{
    public class UserBusiness
    {
        /// <summary>
        /// Static and shared by all instances; it records unexpected failures as errors and traces
        /// the QR login path at debug level.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Win32 GDI DeleteObject, which releases a GDI handle such as the HBITMAP returned by
        /// Bitmap.GetHbitmap; it returns false when the handle is not valid.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Password login. It runs four checks in order: reserved id, user lookup, password hash
        /// and cloudpc presence. Only then does it issue a new per-device token and write it to
        /// userauth. Every credential failure returns the same unauthorized result, so the caller
        /// cannot tell an unknown user from a wrong password.
        /// </summary>
        public ApiOutRestUserLogin RestLogin(ApiInRestUserLogin apiIn)
        {
            ApiOutRestUserLogin apiOut = new ApiOutRestUserLogin();

            // The "all" account is a shared pseudo-user created by createDefaultUsers. It is
            // refused here before any database access, so nobody can sign in as it.
            if (string.Equals(apiIn.userid, "all"))
            {
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNAUTHORIZED,
                    rdesc = "Unauthorized"
                };
            }

            Uservo dbUser = GetUservoByUserid(apiIn.userid);

            if (dbUser == null)
            {
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNAUTHORIZED,
                    rdesc = "Unauthorized"
                };
            }

            // The submitted password is hashed with CryptoUtil.EncryptMD5 and compared as a string
            // with the stored pwd. The same hashing is applied when InsertUser and UpdatePd store
            // passwords, so the two values match only for the same plain text.
            if (!string.Equals(CryptoUtil.EncryptMD5(apiIn.pd), dbUser.pwd))
            {
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNAUTHORIZED,
                    rdesc = "Unauthorized"
                };
            }

            // The response carries the cloudpc id and name. A missing cloudpc record is therefore
            // a server fault, not a bad request, and it is reported before any userauth row is
            // written.
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();

            if (cloudpc == null)
            {
                logger.Error("user login but cloudpc is null!");
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNEXPECTED_ERROR,
                    rdesc = "System error!"
                };
            }

            DateTime unow = DateTime.UtcNow;
            // Format "D" produces 36 characters: 32 hex digits grouped 8-4-4-4-12 with hyphens.
            // This value, not the JWT, is what the userauth row stores and what GetUserauth later
            // matches.
            string newToken = Guid.NewGuid().ToString("D");

            // JWT payload of four string claims. Ticks counts 100-nanosecond intervals since
            // 0001-01-01 UTC, so two logins even a millisecond apart carry timestamps 10,000
            // apart. No exp claim is added, so the token stays valid until its GUID is replaced or
            // its row is deleted.
            var jsondata = new Dictionary<string, string>
            {
                {"userid", apiIn.userid },
                {"did", apiIn.did },
                {"token", newToken },
                {"timestamp", Convert.ToString(unow.Ticks) }
            };

            IJsonSerializer serializer = new JsonNetSerializer();
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);

            // The signed JWT goes to the client, and only the GUID inside it is stored. A token is
            // accepted later only if the signature verifies with the same secret and its GUID
            // still matches the row.
            string jwtToken = encoder.Encode(jsondata, Properties.Resources.JWTSecret);

            // Insert into userauth
            Userauth newauth = new Userauth();
            newauth.userid = apiIn.userid;
            newauth.did = apiIn.did;
            newauth.token = newToken;
            newauth.devicename = apiIn.devicename;
            newauth.ostype = apiIn.ostype;
            newauth.stagingapp = apiIn.stagingapp;
            newauth.cdate = unow;
            newauth.udate = unow;

            // A user keeps one userauth row per device id. Logging in again from the same did
            // overwrites the previous token, so the JWT issued earlier to that device stops
            // working.
            InsertOrUpdateUserauth(newauth, unow);

            return new ApiOutRestUserLogin
            {
                rcode = ApiOut.RCODE_OK,
                rdesc = "OK",
                did = apiIn.did,
                token = jwtToken,
                cloudpcid = cloudpc.cloudpcid,
                cloudpcname = cloudpc.cloudpcname,
                userid = apiIn.userid,
                username = dbUser.username

            };
        }
        
        /// <summary>
        /// QR login. The one-time key from the client stands in for the password:
        /// QRCodeLoginManager resolves it to a userid and no password is checked. From there it
        /// follows the same reserved-id, user, cloudpc and token steps as RestLogin.
        /// </summary>
        public ApiOutRestUserLogin RestQrcode(ApiInRestUserQrcode apiIn)
        {
            string userid = QRCodeLoginManager.Instance.ValidLogin(apiIn.qrcodekey);

            logger.Debug("qrcode:" + apiIn.qrcodekey);

            // ValidLogin returned null because the key is unknown to the manager. This is reported
            // as not found, unlike the unauthorized result used for a resolved but refused user.
            if (userid == null)
            {
                return new ApiOutRestUserQrcode
                {
                    rcode = ApiOut.RCODE_NOT_FOUND,
                    rdesc = "Not Found"
                };
            }

            if (string.Equals(userid, "all"))
            {
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNAUTHORIZED,
                    rdesc = "Unauthorized"
                };
            }

            Uservo dbUser = GetUservoByUserid(userid);

            if (dbUser == null)
            {
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNAUTHORIZED,
                    rdesc = "Unauthorized"
                };
            }

            logger.Debug("dbUser:" + dbUser.userid);

            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();

            if (cloudpc == null)
            {
                logger.Error("user login but cloudpc is null!");
                return new ApiOutRestUserLogin
                {
                    rcode = ApiOut.RCODE_UNEXPECTED_ERROR,
                    rdesc = "System error!"
                };
            }

            DateTime unow = DateTime.UtcNow;
            string newToken = Guid.NewGuid().ToString("D");

            var jsondata = new Dictionary<string, string>
            {
                {"userid", userid },
                {"did", apiIn.did },
                {"token", newToken },
                {"timestamp", Convert.ToString(unow.Ticks) }
            };

            IJsonSerializer serializer = new JsonNetSerializer();
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);

            string jwtToken = encoder.Encode(jsondata, Properties.Resources.JWTSecret);

            // Insert into userauth
            Userauth newauth = new Userauth();
            newauth.userid = userid;
            newauth.did = apiIn.did;
            newauth.token = newToken;
            newauth.devicename = apiIn.devicename;
            newauth.ostype = apiIn.ostype;
            newauth.stagingapp = apiIn.stagingapp;
            newauth.cdate = unow;
            newauth.udate = unow;

            InsertOrUpdateUserauth(newauth, unow);

            // The method is declared to return ApiOutRestUserLogin but builds ApiOutRestUserQrcode
            // here and on the not-found path. This compiles only because the Qrcode type derives
            // from the Login type, so callers receive the subtype.
            ApiOutRestUserQrcode apiOut = new ApiOutRestUserQrcode();
            apiOut.rcode = ApiOut.RCODE_OK;
            apiOut.rdesc = "OK";
            apiOut.did = apiIn.did;
            apiOut.token = jwtToken;
            apiOut.cloudpcid = cloudpc.cloudpcid;
            apiOut.cloudpcname = cloudpc.cloudpcname;
            apiOut.userid = userid;
            apiOut.username = dbUser.username;

            logger.Debug(string.Format("ApiOutRestUserQrcode rcode:{0}", apiOut.rcode));

            return apiOut;
        }

        /// <summary>
        /// Logout checks the JWT through GetUserauth and then deletes only the userauth row for
        /// this user and device. Tokens held by the user's other devices keep working.
        /// </summary>
        public ApiOutRestUserLogout RestLogout(ApiInRestUserLogout apiIn)
        {
            try
            {
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    return new ApiOutRestUserLogout
                    {
                        rcode = ApiOut.RCODE_UNAUTHORIZED,
                        rdesc = ApiOut.RDESC_UNAUTHORIZED
                    };
                }

                UserauthDAO userauthDAO = new UserauthDAO();
                // The userid comes from the verified userauth row rather than from the request, so
                // a caller can only remove a row that its own token matched.
                userauthDAO.DeleteUserauth(auth.userid, apiIn.did);

                return new ApiOutRestUserLogout
                {
                    rcode = ApiOut.RCODE_OK,
                    rdesc = ApiOut.RDESC_OK
                };
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new ApiOutRestUserLogout
                {
                    rcode = ApiOut.RCODE_UNEXPECTED_ERROR,
                    rdesc = "System Error"
                };
            }
        }

        /// <summary>
        /// Token renewal needs a currently valid token. It issues a new GUID and JWT for the same
        /// user and device, and the old JWT then fails GetUserauth because its GUID no longer
        /// matches the row.
        /// </summary>
        public ApiOutRestUserRenewToken RestRenewToken(ApiInRestUserRenewToken apiIn)
        {
            try
            {
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    return new ApiOutRestUserRenewToken
                    {
                        rcode = ApiOut.RCODE_UNAUTHORIZED,
                        rdesc = ApiOut.RDESC_UNAUTHORIZED
                    };
                }

                DateTime unow = DateTime.UtcNow;

                string newToken = Guid.NewGuid().ToString("D");

                var jsondata = new Dictionary<string, string>
                {
                    {"userid", auth.userid },
                    {"did", apiIn.did },
                    {"token", newToken },
                    {"timestamp", Convert.ToString(unow.Ticks) }
                };

                IJsonSerializer serializer = new JsonNetSerializer();
                IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
                IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
                IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);

                string jwtToken = encoder.Encode(jsondata, Properties.Resources.JWTSecret);

                // Update userauth token
                Userauth newauth = new Userauth();
                newauth.userid = auth.userid;
                newauth.did = apiIn.did;
                newauth.token = newToken;
                // Device name, OS type and the stagingapp value are copied from the existing row
                // because the renew request does not carry them.
                newauth.devicename = auth.devicename;
                newauth.ostype = auth.ostype;
                newauth.stagingapp = auth.stagingapp;
                newauth.cdate = unow;
                newauth.udate = unow;

                // A row for this user and device must already exist for GetUserauth to have
                // succeeded, so this takes the update branch and rewrites the token and udate. The
                // cdate set above is not passed on that branch.
                this.InsertOrUpdateUserauth(newauth, unow);

                return new ApiOutRestUserRenewToken
                {
                    rcode = ApiOut.RCODE_OK,
                    rdesc = ApiOut.RDESC_OK,
                    token = jwtToken
                };
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new ApiOutRestUserRenewToken
                {
                    rcode = ApiOut.RCODE_UNEXPECTED_ERROR,
                    rdesc = "System Error"
                };
            }
        }

        /// <summary>
        /// Updates one field chosen by apiIn.column: username and note change the user record,
        /// while registerid and reg_voip change the caller's device row. Any other column name
        /// returns unexpected error, and nothing is written in that case.
        /// </summary>
        public ApiOutRestUserUpdateInfo RestUpdateInfo(ApiInRestUserUpdateInfo apiIn)
        {
            ApiOutRestUserUpdateInfo apiOut = new ApiOutRestUserUpdateInfo();

            try
            {
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    logger.Warn("test log UNAUTHORIZED:" + apiIn.did);
                    apiOut = new ApiOutRestUserUpdateInfo();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                DateTime unow = DateTime.UtcNow;

                // (3) check column to update
                if (string.Equals(apiIn.column, "username"))
                {
                    // No excluded did is passed, so AccountUpdated is sent to every client of the
                    // user, the requesting device included. The response udate uses the same unow,
                    // for example 2020-01-02T03:04:05.678, so the client can match it to the
                    // stored value.
                    UpdateUsername(auth.userid, apiIn.value, unow);
                    apiOut.udate = DateTimeUtil.ToStr(unow, "yyyy-MM-dd'T'HH:mm:ss.fff");
                }
                else if (string.Equals(apiIn.column, "note"))
                {
                    UpdateNote(auth.userid, apiIn.value, unow);
                    apiOut.udate = DateTimeUtil.ToStr(unow, "yyyy-MM-dd'T'HH:mm:ss.fff");
                }
                else if (string.Equals(apiIn.column, "registerid"))
                {
                    UserauthDAO udao = new UserauthDAO();
                    // Device-level columns are written for auth.did, the device the token belongs
                    // to. On this branch and the reg_voip branch apiOut.udate stays unset.
                    udao.UpdateRegisterid(auth.userid, auth.did, apiIn.value, unow);
                }
                else if (string.Equals(apiIn.column, "reg_voip"))
                {
                    UserauthDAO udao = new UserauthDAO();
                    udao.UpdateRegVoip(auth.userid, auth.did, apiIn.value, unow);
                }
                else
                {
                    // Unknown column names land here before any write, for example "email". This
                    // is reported as unexpected error rather than bad request.
                    apiOut = new ApiOutRestUserUpdateInfo();
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                    return apiOut;
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
                return apiOut;
            }
            catch(FormatException foex)
            {
                // A FormatException raised anywhere inside the try is reported as a bad date
                // format.
                logger.Error(foex);
                apiOut = new ApiOutRestUserUpdateInfo();
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestUserUpdateInfo();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error!";
                return apiOut;
            }
        }

        /// <summary>
        /// Password change. It needs a valid token and also the current password, which is checked
        /// against the stored hash exactly as RestLogin does. The new password is then hashed by
        /// UpdatePd.
        /// </summary>
        public ApiOutRestUserUpdatePd RestUpdatePd(ApiInRestUserUpdatePd apiIn)
        {
            ApiOutRestUserUpdatePd apiOut = new ApiOutRestUserUpdatePd();

            try
            {
                // (1) check token
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    apiOut = new ApiOutRestUserUpdatePd();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // (2) check old password
                Uservo dbUser = GetUservoByUserid(auth.userid);

                if (dbUser == null)
                {
                    apiOut = new ApiOutRestUserUpdatePd();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // The token alone is not enough here. Without the matching old password the change
                // is refused with the same unauthorized result used for a bad token.
                if (!string.Equals(CryptoUtil.EncryptMD5(apiIn.oldpd), dbUser.pwd))
                {
                    apiOut = new ApiOutRestUserUpdatePd();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }
                // The stored userid from dbUser is used, not anything in the request, so the
                // change always targets the account that owns the token.
                UpdatePd(dbUser.userid, apiIn.newpd);

                apiOut = new ApiOutRestUserUpdatePd();
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestUserUpdatePd();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error!";
                return apiOut;
            }
        }

        /// <summary>
        /// Returns the cloudpc record only when it changed after the client's last sync date.
        /// Otherwise obj is null, which tells the client its copy is current.
        /// </summary>
        public ApiOutRestSyncCloudpc RestSyncCloudpc(ApiInRestSyncCloudpc apiIn)
        {
            ApiOutRestSyncCloudpc apiOut = new ApiOutRestSyncCloudpc();

            try
            {
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    apiOut = new ApiOutRestSyncCloudpc();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // get client sync cloudpc date
                DateTime syncCloudpcDate = DateTime.MinValue;

                // A missing, empty or unparsable date falls back to DateTime.MinValue, which makes
                // the client receive the full record. Convert.ToDateTime parses with the current
                // culture.
                if (!string.IsNullOrEmpty(apiIn.synccloudpcdate))
                {
                    try
                    {
                        syncCloudpcDate = Convert.ToDateTime(apiIn.synccloudpcdate);
                    }
                    catch (FormatException)
                    {
                        syncCloudpcDate = DateTime.MinValue;
                    }
                }

                // query Cloudpc
                CloudpcDAO cloudpcDAO = new CloudpcDAO();
                Cloudpc cloudpc = cloudpcDAO.GetCloudpc();

                apiOut = new ApiOutRestSyncCloudpc();

                // Example: if the client sends 2021-05-01 and cloudpc.udate is 2021-06-01, the
                // record is sent. If the client sends 2021-06-01 or later, obj is null. With
                // MinValue, any real udate is later, so the record is always sent.
                if (syncCloudpcDate < cloudpc.udate)
                {
                    apiOut.SetObjFromCloudpc(cloudpc);
                }
                else
                {
                    apiOut.obj = null;
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
            }
            catch(FormatException foex)
            {
                logger.Error(foex);
                apiOut = new ApiOutRestSyncCloudpc();
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestSyncCloudpc();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Incremental user list for a client. It returns users added or changed after the client's
        /// sync date, or all of them when the date is absent or unparsable.
        /// </summary>
        public ApiOutRestSyncUser RestSyncUser(ApiInRestSyncUser apiIn)
        {
            ApiOutRestSyncUser apiOut = new ApiOutRestSyncUser();

            try
            {
                // (1) check token
                Userauth auth = this.GetUserauth(apiIn.did, apiIn.token);

                if (auth == null)
                {
                    apiOut = new ApiOutRestSyncUser();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // (1) get client sync user date
                DateTime syncUserDate = DateTime.MinValue;

                if (!string.IsNullOrEmpty(apiIn.syncuserdate))
                {
                    try
                    {
                        syncUserDate = Convert.ToDateTime(apiIn.syncuserdate);
                    }
                    catch (FormatException)
                    {
                        syncUserDate = DateTime.MinValue;
                    }
                }

                // (2) query new Uservo, exclude deleted
                // (3) query updated Uservo, exclude deleted
                UservoDAO dao = new UservoDAO();
                // syncUserDate is DateTime.MinValue on a first sync, so the DAO query is expected
                // to match every user record it does not exclude.
                List<Uservo> newOrUpdatedUservos = dao.GetNewOrUpdatedUservo(syncUserDate);

                // (5) prepare rest api output
                apiOut.SetObjsFromUservos(newOrUpdatedUservos);
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
            }
            catch(FormatException foex)
            {
                logger.Error(foex);
                apiOut = new ApiOutRestSyncUser();
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestSyncUser();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error!";
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Like GetUservoByUserid, but it returns null for the reserved "all" pseudo-user. Callers
        /// that must never act on that account can rely on this.
        /// </summary>
        public Uservo GetNormalUser(string userid)
        {
            if (string.Equals(userid, "all"))
            {
                return null;
            }

            UservoDAO dao = new UservoDAO();
            return dao.getUservoByUserid(userid);
        }

        public Uservo GetUservoByUserid(string userid)
        {
            UservoDAO dao = new UservoDAO();
            return dao.getUservoByUserid(userid);
        }

        public List<Uservo> GetAllVisibleUservo()
        {
            UservoDAO dao = new UservoDAO();
            return dao.GetAllUservo(0);
        }

        /// <summary>
        /// Creates an account. It validates the id, refuses an existing user, hashes the supplied
        /// plain password, makes the home folder and records its current size. It then inserts the
        /// record and notifies clients and the notification service. Validation and duplicate
        /// failures throw ArgumentException, and a missing cloudpc throws a plain Exception, before
        /// any row is inserted.
        /// </summary>
        public long InsertUser(Uservo uservo)
        {
            UservoDAO uservoDAO = new UservoDAO();
            string err = DataValidator.validUserid(uservo.userid);

            if (err != null)
            {
                throw new ArgumentException(err);
            }

            // This duplicate check runs before ForceDeleteUservo below. The forced delete
            // therefore only clears records for an id that this lookup did not return as an
            // existing user.
            Uservo dbUser = uservoDAO.getUservoByUserid(uservo.userid);

            if (dbUser != null)
            {
                throw new ArgumentException(Properties.strings.ErrorMsgUseridExists);
            }

            // post plain pd, MD5 by server
            uservo.pwd = CryptoUtil.EncryptMD5(uservo.pwd);

            // delete existed old records and empty folder
            uservoDAO.ForceDeleteUservo(uservo.userid);

            DateTime unow = DateTime.UtcNow;
            uservo.isdelete = 0;
            uservo.cdate = unow;
            uservo.udate = unow;

            // create user folder
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();

            if (cloudpc == null)
            {
                throw new Exception("Cloudpc does NOT exist!");
            }
            
            // The path is built as sysfolder, separator, home folder name, separator, userid.
            // Directory.CreateDirectory does nothing if the folder already exists, so files left
            // in it are kept.
            System.IO.Directory.CreateDirectory(
                cloudpc.sysfolder +
                Properties.Resources.PathSeparatorChar +
                Properties.Resources.HomeFolderName +
                Properties.Resources.PathSeparatorChar +
                uservo.userid);

            // calc current space used
            FileBusiness fileBusiness = new FileBusiness();
            // Because the folder may already hold files, the starting diskused is measured rather
            // than set to zero.
            uservo.diskused = fileBusiness.CalculateSizeByUserid(uservo.userid);

            // insert Uservo
            long retval = new UservoDAO().InsertUservo(uservo);

            // notify file to clients
            WebsocketBusiness wsb = new WebsocketBusiness();
            // Clients are told about the new account only after the insert, so a client that
            // reacts by querying can find the record. A null exclude list means no device is
            // skipped.
            wsb.AccountUpdated(uservo.userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_ADD, null);

            NotifyBusiness nb = new NotifyBusiness();
            nb.SendAccountCreatedNotify(uservo);

            return retval;
        }

        /// <summary>
        /// create "all" user if not exists
        /// </summary>
        public void createDefaultUsers()
        {
            UservoDAO dao = new UservoDAO();

            // Runs at startup-style setup. The lookup uses the literal "all", while the insert
            // below uses Properties.Resources.DefaultUserID_ALL, and the forced delete clears any
            // leftover rows for that id before the new row goes in.
            Uservo uservo = GetUservoByUserid("all");

            // user "all" not exist, then insert
            if (uservo == null)
            {
                DateTime unow = DateTime.UtcNow;

                uservo = new Uservo();
                uservo.userid = Properties.Resources.DefaultUserID_ALL;
                uservo.pwd = "";
                uservo.username = "ALL Users";
                uservo.diskused = 0;
                uservo.isdelete = 0;
                uservo.cdate = unow;
                uservo.udate = unow;

                // The forced delete runs only when the lookup found nothing, so an existing "all"
                // record is left untouched. That case is logged as a warning.
                dao.ForceDeleteUservo(Properties.Resources.DefaultUserID_ALL);
                dao.InsertUservo(uservo);
            }
            else
            {
                logger.Warn("DefaultUser, all, exists!");
            }
        }

        /// <summary>
        /// Hashes the plain password with the same EncryptMD5 used by login and stores the result.
        /// Unlike most updates here, it sends no AccountUpdated notice.
        /// </summary>
        public long UpdatePd(string userid, string pd)
        {
            string secured_pd = CryptoUtil.EncryptMD5(pd);
            return (new UservoDAO()).UpdatePd(userid, secured_pd);
        }

        public long UpdateUserByUserid(string userid, string username, string note)
        {
            UservoDAO dao = new UservoDAO();

            DateTime unow = DateTime.UtcNow;
            long retval = dao.UpdateUservo(userid, username, note, unow);

            // update file to clients
            WebsocketBusiness wsb = new WebsocketBusiness();
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, null);

            return retval;
        }

        /// <summary>
        /// Writes the new username with the caller-supplied udate and then notifies the user's
        /// clients. An optional device id can be excluded, for example one that already shows the
        /// change.
        /// </summary>
        public long UpdateUsername(string userid, string username, DateTime udate, string notifyExcludeDid = null)
        {
            UservoDAO dao = new UservoDAO();

            long retval = dao.UpdateUsername(userid, username, udate);

            // update file to clients
            WebsocketBusiness wsb = new WebsocketBusiness();
            List<string> notifyExcludeList = new List<string>();
            // Exclude entries combine user and device. For userid "u1" and notifyExcludeDid "d9",
            // the entry is "u1_d9". With no did the list is empty and every client is notified.
            if (notifyExcludeDid != null) notifyExcludeList.Add(userid + "_" + notifyExcludeDid);
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, notifyExcludeList);

            return retval;
        }

        public long UpdateNote(string userid, string note, DateTime udate, string notifyExcludeDid = null)
        {
            UservoDAO dao = new UservoDAO();

            long retval = dao.UpdateNote(userid, note, udate);

            // update file to clients
            WebsocketBusiness wsb = new WebsocketBusiness();
            List<string> notifyExcludeList = new List<string>();
            if (notifyExcludeDid != null) notifyExcludeList.Add(userid + "_" + notifyExcludeDid);
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, notifyExcludeList);

            return retval;
        }

        /// <summary>
        /// Stores the computed disk usage. Clients are notified for normal users only, because the
        /// shared "all" pseudo-user has no clients of its own to update.
        /// </summary>
        public long UpdateDiskUsed(string userid, long diskused, DateTime udate, string notifyExcludeDid = null)
        {
            UservoDAO dao = new UservoDAO();

            long retval = dao.UpdateDiskUsed(userid, diskused, udate);

            if (!string.Equals(userid, "all"))
            {
                // update file to clients, except deviceid
                WebsocketBusiness wsb = new WebsocketBusiness();
                List<string> notifyExcludeList = new List<string>();
                if (notifyExcludeDid != null) notifyExcludeList.Add(userid + "_" + notifyExcludeDid);
                wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, notifyExcludeList);
            }

            return retval;
        }

        /// <summary>
        /// Removes an account. It fetches the record first so that the deletion notice can still
        /// describe it. It then clears the QR key, profile images, open sockets, device tokens,
        /// file rows and the home folder. Finally it marks the user record deleted and returns that
        /// DAO result.
        /// </summary>
        public long DeleteUserByUserid(string userid)
        {
            UservoDAO uservoDAO = new UservoDAO();
            // This may be null if the id is unknown. It is only passed on to
            // SendAccountDeletedNotify.
            Uservo uservo = uservoDAO.getUservoByUserid(userid);

            // delete from qrcodelogin cache
            QRCodeLoginManager.Instance.DeleteQRCodeKey(userid);

            // delete userid imgs
            UservoimgDAO voimgDAO = new UservoimgDAO();
            voimgDAO.DeleteUservoimg(userid);

            // kick off clients
            WebSocketServer.Instance.KickClientByUserid(userid);

            // delete userauth
            UserauthDAO userauthDAO = new UserauthDAO();
            // Live sockets are kicked just before the userauth rows go, so a disconnected client
            // cannot renew or reuse its token afterwards.
            userauthDAO.DeleteUserauth(userid);

            // delete File table
            FileDAO fileDAO = new FileDAO();
            fileDAO.DeleteByUserid(userid);

            // delete existed old records and empty folder
            try
            {
                Cloudpc cloudpc = new CloudpcDAO().GetCloudpc();

                if (cloudpc != null)
                {
                    // A recursive delete of the home folder built the same way as in InsertUser. A
                    // missing folder or a locked file throws, is caught and logged, and the rest
                    // of the deletion still goes ahead.
                    System.IO.Directory.Delete(
                        cloudpc.sysfolder +
                        Properties.Resources.PathSeparatorChar +
                        Properties.Resources.HomeFolderName +
                        Properties.Resources.PathSeparatorChar +
                        userid, true);
                }
                else
                {
                    logger.Error("cloudpc is null");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // update Uservo
            WebsocketBusiness wsb = new WebsocketBusiness();
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_DELETE, null);

            NotifyBusiness nb = new NotifyBusiness();
            nb.SendAccountDeletedNotify(uservo);

            // The user record is marked deleted with a timestamp rather than removed. The sync
            // query is described as excluding deleted users.
            return uservoDAO.SetUservoDeleted(userid, DateTime.UtcNow);
        }

        /// <summary>
        /// token:{"userid":"", "did":"", "token":""}
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <returns></returns>
        public Userauth GetUserauth(string did, string jwtToken)
        {
            // Returns null for any failure: a bad signature, a malformed token, a payload without
            // a "token" claim, or no matching row. Each failure is logged by message only. Callers
            // treat null as unauthorized.
            Userauth auth = null;

            try
            {
                IJsonSerializer serializer = new JsonNetSerializer();
                IDateTimeProvider provider = new UtcDateTimeProvider();
                IJwtValidator validator = new JwtValidator(serializer, provider);
                IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
                IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
                IJwtDecoder decoder = new JwtDecoder(serializer, validator, urlEncoder, algorithm);

                // The third argument, true, makes the decoder verify the HS256 signature with the
                // shared secret. Because the payload has no exp claim, no expiry is enforced here.
                IDictionary<string, string> jwtObj = decoder.DecodeToObject<IDictionary<string, string>>(jwtToken, Properties.Resources.JWTSecret, true);

                UserauthDAO dao = new UserauthDAO();
                // The match uses the did from the request together with the GUID inside the token.
                // A valid JWT presented with a different did finds no row and fails.
                auth = dao.GetUserauthByDidToken(did, jwtObj["token"]);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

            return auth;
        }

        public List<Userauth> GetUserDevices(string userid)
        {
            UserauthDAO dao = new UserauthDAO();
            return dao.GetUserauthByUserid(userid);
        }

        public Userauth GetUserauthByUserIDAndDid(string userid, string did)
        {
            UserauthDAO dao = new UserauthDAO();
            return dao.GetUserauth(userid, did);
        }

        public long resetInvalidRegisterid(string registerid, DateTime udate)
        {
            UserauthDAO dao = new UserauthDAO();
            return dao.resetInvalidRegisterid(registerid, udate);
        }

        /// <summary>
        /// insert or update userauth
        /// </summary>
        /// <param name="newauth"></param>
        private void InsertOrUpdateUserauth(Userauth newauth, DateTime udate)
        {
            UserauthDAO dao = new UserauthDAO();

            // Rows are keyed by user and device. An existing row gets its token, device fields and
            // udate rewritten; otherwise the whole object is inserted with its cdate.
            Userauth existAuth = dao.GetUserauth(newauth.userid, newauth.did);

            if (existAuth != null)
            {
                dao.UpdateUserauthToken(newauth.userid, newauth.did, newauth.token, newauth.devicename, newauth.ostype, newauth.stagingapp, udate);
            }
            else
            {
                dao.InsertUserauth(newauth);
            }

        }

        public void DeleteUserUserauth(string userid, string did)
        {
            UserauthDAO dao = new UserauthDAO();
            dao.DeleteUserauth(userid, did);
        }

        //
        // uservoimg
        //
        public Uservoimg GetUservoimg(string userid)
        {
            UservoimgDAO dao = new UservoimgDAO();
            return dao.GetUservoimgByUserid(userid);
        }

        /// <summary>
        /// Sets a profile image whether or not one exists. It picks update or insert by looking up
        /// the current image, then sends one AccountUpdated notice in either case, honouring the
        /// optional excluded device.
        /// </summary>
        public long InsertOrUpdateUservoimg(string userid, string ext, DateTime unow, Image image, string notifyExcludeDid = null)
        {
            WebsocketBusiness wsb = new WebsocketBusiness();
            List<string> notifyExcludeList = new List<string>();
            if (notifyExcludeDid != null) notifyExcludeList.Add(userid + "_" + notifyExcludeDid);

            // The private insert and update helpers do not notify. This method owns the
            // notification, so both branches send it after the write.
            if (GetUservoimg(userid) != null)
            {
                long retval = UpdateUservoimg(userid, ext, unow, image);
                wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, notifyExcludeList);

                return retval;
            }

            long ret = InsertUservoimg(userid, ext, unow, image);
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, notifyExcludeList);
            return ret;
        }

        /// <summary>
        /// Renders the uploaded image twice as PNG, a 60×60 thumbnail and a 240×240 copy. It stores
        /// both with their byte lengths and stamps the new image date on the user record.
        /// </summary>
        private long InsertUservoimg(string userid, string ext, DateTime unow, Image image)
        {
            // produce thumb
            byte[] thumb, raw;

            // Each Bitmap and MemoryStream is disposed as soon as its bytes are copied out by
            // ToArray, so the arrays outlive the GDI objects safely.
            using (Bitmap resizedImageThumb = ImageUtil.ResizeImage(image, 60, 60))
            {
                using (MemoryStream msThumb = new MemoryStream())
                {
                    resizedImageThumb.Save(msThumb, System.Drawing.Imaging.ImageFormat.Png);
                    thumb = msThumb.ToArray();
                }
            }

            // produce raw image
            using (Bitmap resizedImageRaw = ImageUtil.ResizeImage(image, 240, 240))
            {
                using (MemoryStream msRaw = new MemoryStream())
                {
                    resizedImageRaw.Save(msRaw, System.Drawing.Imaging.ImageFormat.Png);
                    raw = msRaw.ToArray();
                }
            }

            // create Uservoing object
            Uservoimg voimg = new Uservoimg();
            voimg.userid = userid;
            voimg.ext = ext;
            // size_t and size_r are the PNG byte counts of thumb and raw, read straight from the
            // arrays.
            voimg.size_t = thumb.Length;
            voimg.size_r = raw.Length;
            voimg.thumb = thumb;
            voimg.raw = raw;
            voimg.cdate = unow;
            voimg.udate = unow;

            // insert image
            long ret = (new UservoimgDAO()).InsertUservoimg(voimg);

            // update imgdate in Uservo
            UservoDAO uservoDAO = new UservoDAO();
            // The same unow is passed twice here. DeleteUservoimg passes null in the first
            // position, so that argument is the one that records whether an image exists.
            uservoDAO.UpdateProfileImgDate(userid, unow, unow);

            return ret;
        }

        /// <summary>
        /// Same two PNG renditions as InsertUservoimg, written over the existing row. The return
        /// value is the DAO's update result.
        /// </summary>
        private long UpdateUservoimg(string userid, string ext, DateTime unow, Image image)
        {
            long retval = 0;

            // produce thumb
            byte[] thumb, raw;

            using (Bitmap resizedImageThumb = ImageUtil.ResizeImage(image, 60, 60))
            {
                using (MemoryStream msThumb = new MemoryStream())
                {
                    resizedImageThumb.Save(msThumb, System.Drawing.Imaging.ImageFormat.Png);
                    thumb = msThumb.ToArray();
                }
            }

            // produce raw image
            using (Bitmap resizedImageRaw = ImageUtil.ResizeImage(image, 240, 240))
            {
                using (MemoryStream msRaw = new MemoryStream())
                {
                    resizedImageRaw.Save(msRaw, System.Drawing.Imaging.ImageFormat.Png);
                    raw = msRaw.ToArray();
                }
            }

            UservoimgDAO voimgDAO = new UservoimgDAO();
            // The ext value is stored as given, while the bytes are always PNG.
            retval = voimgDAO.UpdateUservoimg(userid, ext, unow, thumb, raw);

            // update imgdate in Uservo
            UservoDAO uservoDAO = new UservoDAO();
            uservoDAO.UpdateProfileImgDate(userid, unow, unow);

            return retval;
        }

        public long DeleteUservoimg(string userid, DateTime unow)
        {
            UservoimgDAO voimgDAO = new UservoimgDAO();
            long retval = voimgDAO.DeleteUservoimg(userid);

            // update imgdate in Uservo
            UservoDAO uservoDAO = new UservoDAO();
            // Passing null clears the image date while unow still advances the record's update
            // time, and clients are then told the account changed.
            uservoDAO.UpdateProfileImgDate(userid, null, unow);

            // update file to clients
            WebsocketBusiness wsb = new WebsocketBusiness();
            wsb.AccountUpdated(userid, WebsocketBusiness.ACCOUNT_UPDATE_ACTION_UPDATE, null);

            return retval;
        }

        /// <summary>
        /// Sums the user's file sizes through FileDAO. It returns 0 and logs an error when no
        /// cloudpc record exists.
        /// </summary>
        public long GetUsage(string userid)
        {
            long diskused = 0;

            FileDAO fdao = new FileDAO();

            // The cloudpc lookup only gates the calculation. Its contents are not used to compute
            // the size.
            if(new CloudpcDAO().GetCloudpc() != null)
            {
                diskused = fdao.CalculateSizeByUserid(userid);
            }
            else
            {
                logger.Error("cloudpc is null");
            }

            return diskused;
        }
    }
}
