/*
 * Builds signed requests to a CMS HTTP endpoint and reports their responses. Each public QCRes
 * method gathers its action arguments and passes them to DoHttpSend with an api type. DoHttpSend
 * wraps the arguments in an envelope of device and app fields from CmsCommonParams, adds the
 * action and module names looked up in HTTPFORM by that type, then Base64-encodes and signs the
 * JSON and starts OpenReadAsync. The type of the latest send is stored in a field, and the
 * completion handler uses it to decide whether subscribers hear about the response. Subscribers
 * can pass the stream they receive to ParseCmsResData to get the data array and page count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Hammock;
using Hammock.Web;
using System.Windows;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;


namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// Wraps one WebClient at a time. Only one request runs at a time, and a new call cancels any
    /// request still in flight and sends on a fresh WebClient. Results are passed to
    /// HttpLoaderHandler subscribers together with the API type that was sent.
    /// </summary>
    public class CmsResHelper
    {
        #region os

        /// <summary>
        /// The public HttpLoaderHandler only forwards add and remove to this private event, so only
        /// this class can raise it.
        /// </summary>
        private event CMSHttpLoaderCompleteEventHandler HttpLoaderCompleteEvent;
        public event CMSHttpLoaderCompleteEventHandler HttpLoaderHandler
        {
            add
            {
                HttpLoaderCompleteEvent += value;
            }
            remove
            {
                HttpLoaderCompleteEvent -= value;
            }
        }

        /// <summary>
        /// One routing row per api type: Action becomes "a" and Module becomes "m" in the request.
        /// IsCallBack decides whether a completed response reaches subscribers.
        /// </summary>
        internal struct CmsArgs
        {
            public TCmsApiType ApiType { get; set; }
            public string Action { get; set; }
            public string Module { get; set; }
            public bool IsCallBack { get; set; }
        }

        /// <summary>
        /// Each value is used directly as an index into HTTPFORM, so a value must equal the
        /// position of its row there. Adding a type means adding a row at the matching index.
        /// </summary>
        public enum TCmsApiType
        {
            EQCResCustom = 0,
            EQCResRegister = 1,
            EQCResLogon = 2,
            EQCResLog = 3,
            EQCVerUpdate = 4,
            EQCResTopCategory = 5,
            EQCResChildCategory = 6,
            EQCResAllCategory = 7,
            EQCResProductList = 8,
            EQCResProductFileList = 9,
            EQCResProductSubList = 10,
            EQCResProductSubFile = 11
        }

        /// <summary>
        /// Rows are ordered by TCmsApiType value. Three rows have IsCallBack false: EQCResCustom,
        /// EQCResLog and EQCVerUpdate. Responses to those types are never passed to subscribers.
        /// </summary>
        private CmsArgs[] HTTPFORM = 
        {
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResCustom,
                Action = "getimageList",
                Module = "pic",
                IsCallBack = false
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResRegister,
                Action = "register",
                Module = "user",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResLogon,
                Action = "login",
                Module = "user",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResLog,
                Action = "collect",
                Module = "log",
                IsCallBack = false
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCVerUpdate,
                Action = "chk_pic_update",
                Module = "config",
                IsCallBack = false
            },
            new CmsArgs(){
                ApiType=TCmsApiType.EQCResTopCategory,
                Action="getparent",
                Module="pic",
                IsCallBack=true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResChildCategory,
                Action = "getchild",
                Module = "pic",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResAllCategory,
                Action = "getcategoryquery",
                Module = "pic",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResProductList,
                Action = "getlist",
                Module = "pic",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResProductFileList,
                Action = "getfileList",
                Module = "pic",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResProductSubList,
                Action = "getsubList",
                Module = "pic",
                IsCallBack = true
            },
            new CmsArgs()
            {
                ApiType = TCmsApiType.EQCResProductSubFile,
                Action = "getsubFile",
                Module = "pic",
                IsCallBack = true
            }
        };
        #endregion

        #region gets

        /// <summary>
        /// DoHttpSend replaces httpRequest when it is busy. apiType holds the type of the most
        /// recent send, which the completion handler reads.
        /// </summary>
        private WebClient httpRequest;
        private TCmsApiType apiType;

        public CmsResHelper()
        {
            httpRequest = new WebClient();
            httpRequest.OpenReadCompleted += new OpenReadCompletedEventHandler(HttpRequest_OpenReadCompleted);
        }

        /// <summary>
        /// Reports only on the current WebClient, not on one that was replaced while busy.
        /// </summary>
        public bool IsHttpRunning()
        {
            return httpRequest.IsBusy;
        }
        /// <summary>
        /// The cancelled completion returns early in HttpRequest_OpenReadCompleted, so subscribers
        /// hear nothing about a cancelled request.
        /// </summary>
        public void CancelRequest()
        {
            if (httpRequest.IsBusy)
            {
                httpRequest.CancelAsync();
            }
        }
        #endregion

        #region 异步响应服务器

        /// <summary>
        /// 用户注册上报
        /// </summary>
        public void QCResRegister()
        {
            // These values also appear in the common envelope built by CreateDataParams. Here they
            // are also sent inside the action's args.
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("ver", CmsCommonParams.KVer));
            paramList.Add(new WebParameter("imei", CmsCommonParams.KImei));
            paramList.Add(new WebParameter("ua", CmsCommonParams.KUserAgent));
            paramList.Add(new WebParameter("mbl", CmsCommonParams.KPlatformdes));
            paramList.Add(new WebParameter("product_id", CmsCommonParams.KProductId));
            paramList.Add(new WebParameter("channel", CmsCommonParams.KMainChannel));
            paramList.Add(new WebParameter("sub_channel", CmsCommonParams.KSubChannel));
            DoHttpSend(TCmsApiType.EQCResRegister, paramList);
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="uid"></param>
        public void QCResLogin(string uid)
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("uid", uid));
            DoHttpSend(TCmsApiType.EQCResLogon, paramList);
        }

        /// <summary>
        /// 更新控制
        /// </summary>
        public void QCResCheckVersion()
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("name", CmsCommonParams.KAppName));
            DoHttpSend(TCmsApiType.EQCVerUpdate, paramList);
        }
        /// <summary>
        /// 获得顶级分类
        /// </summary>
        public void QCResGetTopCategory()
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            DoHttpSend(TCmsApiType.EQCResTopCategory, paramList);
        }
        /// <summary>
        /// 获得分类
        /// </summary>
        /// <param name="parentId">父分类Id</param>
        /// <param name="page">第几页</param>
        /// <param name="count">每页数量</param>
        public void QCResGetCategory(string parentId, string page, string count)
        {
            // This request goes out as EQCResProductList. It therefore uses that row's action, and
            // subscribers see EQCResProductList as its type. page and count are sent unchanged as
            // "page" and "num".
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("parentId", parentId));
            paramList.Add(new WebParameter("page", page));
            paramList.Add(new WebParameter("num", count));
            paramList.Add(new WebParameter("orderName", "createTime"));
            paramList.Add(new WebParameter("orderby", "1"));
            DoHttpSend(TCmsApiType.EQCResProductList, paramList);
        }
        /// <summary>
        /// 取得所有栏目接口
        /// </summary>
        /// <param name="parentId"></param>
        public void QCResGetAllCategory(string parentId)
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("parentId", parentId));
            paramList.Add(new WebParameter("orderName", "index"));
            paramList.Add(new WebParameter("orderby", "1"));
            DoHttpSend(TCmsApiType.EQCResAllCategory, paramList);
        }

        /// <summary>
        /// 取得产品列表
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="page"></param>
        /// <param name="count"></param>
        public void QCResGetProductList(string cId, string page, string count)
        {
            // The format is fixed at "a" here, while QCResGetFileList takes it from the caller.
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("cId", cId));
            paramList.Add(new WebParameter("page", page));
            paramList.Add(new WebParameter("num", count));
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("orderName", "createTime"));
            paramList.Add(new WebParameter("format", "a"));
            DoHttpSend(TCmsApiType.EQCResProductList, paramList);
        }
        /// <summary>
        /// 图片列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="count"></param>
        public void QCResGetFileList(string pId, string page, string count, string format)
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("pId", pId));
            paramList.Add(new WebParameter("format", format));
            paramList.Add(new WebParameter("page", page));
            paramList.Add(new WebParameter("num", count));
            paramList.Add(new WebParameter("orderby", "1"));
            paramList.Add(new WebParameter("orderName", "displayName"));
            DoHttpSend(TCmsApiType.EQCResProductFileList, paramList);
        }
        /// <summary>
        /// 图集列表
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="page"></param>
        /// <param name="count"></param>
        public void QCResGetSubList(string pId, string page, string count)
        {
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("pId", pId));
            paramList.Add(new WebParameter("page", page));
            paramList.Add(new WebParameter("num", count));
            DoHttpSend(TCmsApiType.EQCResProductSubList, paramList);
        }
        public void QCResGetSubFile(string pId, string subId, string page, string count)
        {
            // Also sends EQCResProductSubFile's args with format fixed at "a", ordered by
            // displayName.
            List<WebParameter> paramList = new List<WebParameter>();
            paramList.Add(new WebParameter("sort", "Image"));
            paramList.Add(new WebParameter("pId", pId));
            paramList.Add(new WebParameter("subId", subId));
            paramList.Add(new WebParameter("page", page));
            paramList.Add(new WebParameter("num", count));
            paramList.Add(new WebParameter("format", "a"));
            paramList.Add(new WebParameter("orderby", "1"));
            paramList.Add(new WebParameter("orderName", "displayName"));
            DoHttpSend(TCmsApiType.EQCResProductSubFile, paramList);
        }
        #endregion

        #region data解析
        /// <summary>
        /// Expects a shape like {"results":[{"r":{"data":[...],"totalPage":n}}]}. A null stream,
        /// bad JSON, an empty results array or a missing "r" ends in the outer catch, which returns
        /// null with aPageNum 0. A missing or non-array "data" still returns null but keeps the
        /// parsed page count.
        /// </summary>
        public static Newtonsoft.Json.Linq.JArray ParseCmsResData(Stream aStream, out int aPageNum)
        {
            try
            {
                StreamReader myStreamReader = new StreamReader(aStream);
                string jsonStr = myStreamReader.ReadToEnd();
                JObject jsonObj = JObject.Parse(jsonStr);
                JArray result = jsonObj["results"] as JArray;
                JObject jObject = result[0] as JObject;
                JObject data = jObject["r"] as JObject;
                JArray jArray = data["data"] as JArray;
                try
                {
                    // For example, "3" gives 3. A missing or non-numeric totalPage gives 0 while
                    // the data array is still returned.
                    aPageNum = int.Parse(data["totalPage"].ToString());
                }
                catch (Exception)
                {
                    aPageNum = 0;
                }
                return jArray;
            }
            catch (Exception)
            {
                aPageNum = 0;
                return null;
            }
        }
        #endregion

        #region 消息回调
        /// <summary>
        /// sender is the WebClient that finished. On an error, subscribers get a null stream with
        /// the type; passing that to ParseCmsResData yields null and 0.
        /// </summary>
        private void HttpRequest_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            // The row is chosen by the stored apiType, that is, by the type of the last send.
            if (HTTPFORM[(int)apiType].IsCallBack)
            {
                if (HttpLoaderCompleteEvent != null)
                {
                    if (e.Error == null)
                    {
                        HttpLoaderCompleteEvent(sender, e.Result, apiType);
                    }
                    else
                    {
                        HttpLoaderCompleteEvent.Invoke(sender, null, apiType);
                    }
                }
            }
        }
        #endregion

        #region 数据拟装
        private void DoHttpSend(TCmsApiType apiType, ICollection<WebParameter> paramList)
        {
            // A cancelled WebClient stays busy until its cancelled completion is raised, and
            // OpenReadAsync would throw on it, so the new request goes out on a new WebClient.
            if (httpRequest.IsBusy)
            {
                httpRequest.CancelAsync();
                httpRequest = new WebClient();
                httpRequest.OpenReadCompleted += new OpenReadCompletedEventHandler(HttpRequest_OpenReadCompleted);
            }
            JObject reqParams = CreateDataParams(apiType, paramList);
            // The request JSON is serialised, encoded as UTF-8 bytes, then Base64-encoded into the
            // data parameter.
            string dataStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(reqParams.ToString()));
            // verify is the upper-cased result of MD5.GetMd5String over the Base64 text followed
            // by CmsCommonParams.KRandomStr. Both sides must use the same unescaped text and
            // suffix.
            string verifyStr = MD5.GetMd5String(dataStr + CmsCommonParams.KRandomStr).ToUpper();
            // Set before OpenReadAsync so that the completion handler sees this request's type.
            this.apiType = apiType;
            // Base64 can contain '+', '/' and '=', so it is escaped for the query; the server
            // unescapes it before checking verify.
            httpRequest.OpenReadAsync(new Uri("http://da.picture-cms.example/core/entry?data=" + Uri.EscapeDataString(dataStr) + "&verify=" + verifyStr));
        }

        /// <summary>
        /// Produces {uid, ver, sid, imei, ua, ex_info, mbl, resolution, product_id, channel,
        /// sub_channel, actions:[{a, args, m}]} with exactly one action. A null paramList gives
        /// empty args. A repeated parameter name makes JObject.Add throw.
        /// </summary>
        private JObject CreateDataParams(TCmsApiType apiType, ICollection<WebParameter> paramList)
        {
            JObject ret = new JObject();
            ret.Add("uid", CmsCommonParams.KUid);
            ret.Add("ver", CmsCommonParams.KVer);
            ret.Add("sid", CmsCommonParams.KSid);
            ret.Add("imei", CmsCommonParams.KImei);
            ret.Add("ua", CmsCommonParams.KUserAgent);
            ret.Add("ex_info", CmsCommonParams.KExInfo);
            ret.Add("mbl", CmsCommonParams.KPlatformdes);
            ret.Add("resolution", CmsCommonParams.KResolution);
            ret.Add("product_id", CmsCommonParams.KProductId);
            ret.Add("channel", CmsCommonParams.KMainChannel);
            ret.Add("sub_channel", CmsCommonParams.KSubChannel);
            JArray actions = new JArray();
            JObject actionParam = new JObject();
            actions.Add(actionParam);
            actionParam.Add("a", HTTPFORM[(int)apiType].Action);
            JObject actionArgs = new JObject();
            if (paramList != null)
            {
                foreach (WebParameter param in paramList)
                {
                    actionArgs.Add(param.Name, param.Value);
                }
            }
            actionParam.Add("args", actionArgs);
            actionParam.Add("m", HTTPFORM[(int)apiType].Module);
            ret.Add("actions", actions);
            return ret;
        }
        #endregion
    }
}
