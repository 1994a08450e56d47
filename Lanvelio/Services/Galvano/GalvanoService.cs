/*
 * Talks to a care server over HTTP with Basic credentials taken from App, and keeps the host,
 * login, applications, patients and care items in Akavache's Secure blob cache so the app can work
 * offline. Most methods ask the connectivity service first: when connected they call the Refit
 * proxy and refresh the cache, otherwise they read what earlier calls stored. Care items saved
 * while offline are cached, then sent and removed by SaveCares once connected. Messages use a raw
 * HttpClient and Newtonsoft instead of the proxy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Akavache;
using Lanvelio.Models;
using Lanvelio.Models.Care;
using System.Net.Http;
using Newtonsoft.Json;
using System.Reactive.Linq;
using Lanvelio.Models.Sections;
using Lanvelio.Models.Patients;
using Lanvelio.Models.Form;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Essentials;
using Lanvelio.Services.Connectivity;

namespace Lanvelio.Services.Galvano
{
    /// <summary>
    /// Each read of Service or Client builds a new HttpClient from the current App.Url,
    /// App.Username and App.Password, so changed values apply on the next call.
    /// </summary>
    public class GalvanoService : IGalvanoRestService
    {

        readonly IConnectivityService _connectivityService;

        public GalvanoService(IConnectivityService connectivityService)
        {
            _connectivityService = connectivityService;
        }

        public IGalvanoRestService Service
        {
            get
            {
                // Basic authorization is "user:password" as UTF-8, then Base64; for example
                // "abc:xy" becomes "YWJjOnh5".
                string credentials = string.Format("{0}:{1}", App.Username, App.Password);

                byte[] toBase64 = Encoding.UTF8.GetBytes(credentials);

                string encodedCredentials = Convert.ToBase64String(toBase64);
                // Response bodies over 256000 buffered bytes make the request throw.
                var client = new HttpClient
                {
                    BaseAddress = new Uri(App.Url),
                    MaxResponseContentBufferSize = 256000,//256 kilobyte
                    DefaultRequestHeaders =
                         {
                            Authorization = new AuthenticationHeaderValue("Basic",encodedCredentials)
                         }
                };
                return RestService.For<IGalvanoRestService>(client);
            }
        }

        /// <summary>
        /// Same authenticated client as Service, returned unwrapped for the message calls, which
        /// build their own URIs and parse JSON themselves.
        /// </summary>
        [Obsolete]
        protected HttpClient Client
        {
            get
            {

                string credentials = string.Format("{0}:{1}", App.Username, App.Password);
                byte[] toBase64 = Encoding.UTF8.GetBytes(credentials);

                string encodedCredentials = Convert.ToBase64String(toBase64);
                var client = new HttpClient
                {
                    BaseAddress = new Uri(App.Url),
                    MaxResponseContentBufferSize = 256000,//256 kilobyte
                    DefaultRequestHeaders =
                         {
                            Authorization = new AuthenticationHeaderValue("Basic",encodedCredentials)
                         }
                };
                return client;
            }
        }

        public async Task<string> GetHost()
        {
            try
            {
                // Any read failure, such as no host saved yet, yields the fixed default host
                // instead of an exception.
                return await BlobCache.Secure.GetObject<string>("host");
            }
            catch (Exception)
            {
                return "https://www.carehost.example";
            }
        }


        public async Task<LoginInfo> GetCredentials(string host)
        {
            try
            {
                // Logins are keyed by host, so this needs the url SaveCredentials stored; a failed
                // read gives an empty user name and password.
                return await BlobCache.Secure.GetLoginAsync(host);
            }
            catch (Exception)
            {
                return new LoginInfo(string.Empty, string.Empty);
            }
        }

        public async Task<bool> Authenticate()
        {
            // Offline, or has account info, so try to load it
            if (!_connectivityService.IsConnected())
            {
                // Offline login compares App's credentials with those saved for the saved host;
                // with nothing saved the read throws and the result is false.
                try
                {
                    string host = await BlobCache.Secure.GetObject<string>("host");
                    var credentials = await BlobCache.Secure.GetLoginAsync(host);
                    return App.Username == credentials.UserName && App.Password == credentials.Password;
                }
                catch (Exception)
                {
                    return false;
                };


            }

            try
            {

                // Any network, HTTP or parsing failure is reported as false.
                return await Service.Authenticate();

            }
            catch (Exception)
            {
                return false;
            }
        }
        public async Task SaveCredentials(string url, string username, string password)
        {
            // The host is kept under its own key so the login, which is keyed by url, can be found
            // later by Authenticate and GetCredentials.
            await BlobCache.Secure.InsertObject<string>("host", url);
            await BlobCache.Secure.SaveLogin(username, password, url);
        }

        public async Task<List<string>> Applications()
        {
            // if connected retrieve a fresh set of applications
            if (_connectivityService.IsConnected())
            {
                try
                {
                    var apps = await Service.Applications();
                    // A null answer leaves the earlier cached applications in place, though null
                    // is still returned.
                    if (apps != null)
                    {
                        await BlobCache.Secure.InsertObject<List<string>>("applications", apps);
                    }
                    return apps;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                // not connected, pull old applications
                return await BlobCache.Secure.GetObject<List<string>>("applications");
            }
        }
        public async Task<List<string>> GetApplications()
        {
            try
            {
                // A missing entry gives null here, while Applications' offline branch lets the
                // cache's exception reach the caller.
                return await BlobCache.Secure.GetObject<List<string>>("applications");

            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<Message>> GetMessages()
        {
            var result = new List<Message>();
            var uri = GetUri("/api/messages");
            // Request exceptions are not caught; a non-success status returns the empty list.
            var response = await Client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<List<Message>>(await response.Content.ReadAsStringAsync());
            }
            return result;
        }

        public async Task<Message> GetMessage(int id)
        {
            var uri = GetUri($"/api/message/{id}");

            try
            {
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    // Any exception or non-success status falls through to an empty Message, never
                    // null.
                    return JsonConvert.DeserializeObject<Message>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return new Message();
        }

        public async Task<List<Patient>> GetPatients()
        {
            // if connected retrieve a fresh set of patients
            if (_connectivityService.IsConnected())
            {
                try
                {
                    var patients = await Service.GetPatients();
                    // Replaces the cached list, so the offline branch returns the last successful
                    // download.
                    await BlobCache.Secure.InsertObject<List<Patient>>("patients", patients);
                    return patients;
                }
                catch (Exception)
                {
                    return null;
                }

            }
            else
            {
                // not connected, pull old patients, if we have them
                return await BlobCache.Secure.GetObject<List<Patient>>("patients");
            }
        }

        public async Task<List<Patient>> GetPatientsFast()
        {
            // if connected retrieve a fresh set of patients
            if (_connectivityService.IsConnected())
            {
                // GetOrFetchObject returns the cached list if present and calls the server only
                // when the key is missing, so cached patients stay in use while connected.
                return await BlobCache.Secure.GetOrFetchObject<List<Patient>>("patients", FetchPatients);
            }
            else
            {
                // not connected, pull old patients
                return await BlobCache.Secure.GetObject<List<Patient>>("patients");
            }
        }

        public async Task<List<CareItem>> GetCares()
        {
            // Makes DateTime values in cached care items come back as local time; the writes below
            // set the same.
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            // The as cast gives null whenever the returned sequence is not a List<CareItem>.
            return await BlobCache.Secure.GetAllObjects<CareItem>() as List<CareItem>;
        }

        public async Task SaveCare(CareItem item)
        {
            if (_connectivityService.IsConnected())
            {
                await Service.SaveCare(item);
            }
            else
            {
                BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
                // Stored under GetKey, so a later save with the same key replaces it; SaveCares
                // sends it only if ToSend is set.
                await BlobCache.Secure.InsertObject(item.GetKey(), item);
            }
        }

        public async Task SaveCares()
        {
            // Save Care Item -- ToSend
            if (_connectivityService.IsConnected())
            {
                BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
                // Each care leaves the cache only once the server has taken it; a failed save ends
                // the sending with its exception and leaves that care and the rest cached.
                foreach (CareItem item in await BlobCache.Secure.GetAllObjects<CareItem>())
                {
                    if (item.ToSend)
                    {
                        await Service.SaveCare(item);
                        // Removed after the server call, so an item is dropped only once its save
                        // returned without an exception.
                        await BlobCache.Secure.InvalidateObject<CareItem>(item.GetKey());
                    }
                }
            }
        }


        private Uri GetUri(string path)
        {
            return new Uri(new Uri(App.Url), path);
        }

        private Uri GetUri(string pathFormatString, object pathField)
        {
            // For example "/api/message/{0}" with 7 becomes "/api/message/7" before resolving.
            return new Uri(new Uri(App.Url), string.Format(pathFormatString, pathField));
        }

        private async Task<List<Patient>> FetchPatients()
        {
            // Matches the fetch delegate GetOrFetchObject expects; each call builds a new proxy.
            return await Service.GetPatients();
        }
    }
}
