/*
 * Fetches image posts from the server through a single WebClient and passes the raw response text
 * to HttpLoaderComplete listeners. A caller invokes one of the GetCartoon overloads, which build
 * an absolute URI from KServerURL2 plus the query built by KCartoonSource. The completion handler
 * then clears IsBusy and raises the event with the JSON string, or with null when the request
 * failed or returned no stream.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using SeldaDex._0.EnumLib;
using SeldaDex._0.ViewModels;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// Requests image posts from the server; listeners attach to its own HttpLoaderComplete event
    /// (the base class declares only the delegate type).
    /// </summary>
    public class CartoonHelper:WebCommonParams
    {
        public event WebCommonParams.HttpLoaderCompleteEventHandler HttpLoaderComplete;
        public bool IsBusy { get; private set; }

        public CartoonHelper()
	    {
            _httpRequest = new WebClient();
            _httpRequest.OpenReadCompleted += new OpenReadCompletedEventHandler(_httpRequest_OpenReadCompleted);

        }

        /// <summary>
        /// A cancelled request raises nothing. Any exception thrown while reading the stream, or
        /// inside a listener, is caught and discarded below, so listeners get no call in that case.
        /// </summary>
        void _httpRequest_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                IsBusy = false;
                if (e.Cancelled)
                {
                    return;
                }
                if (e.Error != null)
                {
                    HttpLoaderComplete(sender, null);
                    return;
                }
                if (HttpLoaderComplete != null)
                {
                    if (e.Result == null)
                    {
                        HttpLoaderComplete(sender, null);
                        return;
                    }
                    string strJson;
                    // The whole body is read into one string before any listener runs, and
                    // disposing the reader also closes the response stream.
                    using (StreamReader sr = new StreamReader(e.Result))
                        strJson = sr.ReadToEnd();
                    HttpLoaderComplete(sender, strJson);
                }
            }
            catch (Exception)
            {
            }

        }

        public void GetCartoon(string account_name,string page,string count,string min_wbid)
        {
            IsBusy=true;
            // A call made while the WebClient still has a request open is dropped, not queued.
            if (!_httpRequest.IsBusy)
                _httpRequest.OpenReadAsync(new Uri(KServerURL2 + KCartoonSource(account_name,page,count,min_wbid), UriKind.Absolute));
            
        }

        /// <summary>
        /// Works like the other overload, but also passes pwd into the query builder.
        /// </summary>
        public void GetCartoon(string account_name,string pwd, string page, string count, string min_wbid)
        {
            IsBusy = true;
            if (!_httpRequest.IsBusy)
                _httpRequest.OpenReadAsync(new Uri(KServerURL2 + KCartoonSource(account_name,pwd, page, count, min_wbid), UriKind.Absolute));

        }

    }
}
