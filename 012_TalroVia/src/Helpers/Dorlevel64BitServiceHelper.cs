using Microsoft.Win32;
using NetOpenX.Rest.Core.Helper;
using TalroVia.Models;
using TalroVia.Repositories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace TalroVia.Helpers
{
    /// <summary>
    /// DorlevelRestService64.exe ayrı bir 64 bit servis olarak tasarlandı.
    /// Proxy uygulamada CORE .net8 framework kullanıldığından, uygulamalar arası 
    /// haber(json,text,...) göndermek için Http gönderimi kullanıldı.
    /// DorlevelRestService64.exe .net8 uygulama üzerinden başlatılıyor.
    /// Ayrıca DorlevelRestService64.exe birden çok olabilir
    /// her biri ayrı bir port numarası ile çalışacaktır. port numaraları
    /// varsayılan olarak 6162-6172 arasından üretilmektedir.
    /// </summary>
    public class Dorlevel64BitServiceHelper
    {
        int _Pid;
        int _FindPortStartPort;
        string _Host;
        int _Port;

        public const string cns_DorlevelRestServiceName = "DorlevelRestService64.exe";
        const string cns_DorlevelRestServiceHost = "127.0.0.1";
        const int cns_DorlevelRestServicePort = 6162;
        const int cns_DorlevelRestServicePortRange = 10;

        private Repositories.RestServicePortsRepository _RestServicePortsRepo;


        #region Constructers

        public Dorlevel64BitServiceHelper(string host = "", int port = 0)
        {
            LogMe.Add($"DorlevelRestService64.exe service is starting", LogType.Debug);
            _Host = string.IsNullOrEmpty(host) ? cns_DorlevelRestServiceHost : host;
            _Port = port == 0 ? cns_DorlevelRestServicePort : port;
            _Pid = -1;
            // This is the lower bound of the port search. StartServer sets it again from the
            // current _Port.
            _FindPortStartPort = _Port;
            LogMe.Add($"Repository is preparing", LogType.Debug);
            _RestServicePortsRepo = new RestServicePortsRepository();
            LogMe.Add($"Repository prepared", LogType.Debug);
            StartServer();
        }
        #endregion Constructers

        /// <summary>
        /// Setting Host or Port after start does not move the running process. It only changes the
        /// address used by later calls.
        /// </summary>
        public string Host { get => _Host; set => _Host = value; }
        public int Port { get => _Port; set => _Port = value; }


        #region Public Methods & Functions

        /// <summary>
        /// Returns the http address of DorlevelRestService64.exe
        /// </summary>
        /// <returns>Service address</returns>
        public string GetServiceAddress()
        {
            return $"http://{_Host}:{_Port.ToString()}/";
        }

        /// <summary>
        /// Finds an available port and runs DorlevelRestService64.exe on a new process.
        /// </summary>
        /// <returns>True if proxy service is running correctly</returns>
        public bool StartServer()
        {
            try
            {
                LogMe.Add($"DorlevelRestService64.exe service is on start", LogType.Debug);
                var _Started = false;
                // Each start measures its port range from the port it begins with, so a restart
                // after Port changed searches from the new value.
                _FindPortStartPort = _Port;
                FindAnAvailablePort();
                LogMe.Add($"DorlevelRestService64.exe service is on start: Available Port : {_Port.ToString()}", LogType.Debug);

                // Returns false without throwing only when the pid is not positive. A missing
                // executable makes Process.Start throw, which lands in the catch below.
                if (StartServerProcess())
                {
                    // Gives the new process time to bind its port before the first request: while
                    // the process runs, a refused health check is tried again, for up to 10 s.
                    System.Threading.Thread.Sleep(200);
                    bool healthy;
                    for (var waited = 200; ; waited += 200)
                        try { healthy = ServiceHealthCheck(); break; }
                        catch (AggregateException) when (waited < 10000 && ProcessExists(_Pid)) { System.Threading.Thread.Sleep(200); }

                    // The pid and port row is written only after a successful health check. A
                    // process that starts but is unhealthy is killed and never recorded.
                    if (healthy)
                    {
                        SavePidAndPortInfosToDB();
                        _Started = true;
                        LogMe.Add($"DorlevelRestService64.exe service stared", LogType.Debug);
                    }
                    else
                    {
                        KillServer();
                    }
                }

                return _Started;
            }
            catch (Exception e)
            {
                // Any failure, including a health check connection still refused after the wait,
                // kills the started process before rethrowing. The caller always gets NtMblException
                // with status 500.
                KillServer();
                throw new NtMblException(500, $"The service {cns_DorlevelRestServiceName} failed to start : {e.Message}");
            }
        }

        /// <summary>
        /// Kills the DorlevelRestService64.exe
        /// </summary>
        public void KillServer()
        {
            LogMe.Add($"{cns_DorlevelRestServiceName} service is killing", LogType.Debug);
            // With _Pid still -1 (never started), nothing is killed and no row is deleted.
            if (ProcessExists(_Pid))
            {
                TerminateProcessByID(_Pid);
                DeletePortFromDB(_Port);
            }
            LogMe.Add($"{cns_DorlevelRestServiceName} service killed", LogType.Debug);
        }

        /// <summary>
        /// Checks if the process is runnning
        /// </summary>
        /// <param name="pPid">Id of the process</param>
        /// <returns>true if the process is running</returns>
        private bool ProcessExists(int pPid)
        {
            try
            {
                // A negative pid means "no process". GetProcessById throws when no process has
                // that id, and the catch turns that into false.
                if (pPid > -1)
                {
                    Process proc = Process.GetProcessById(pPid);
                    return proc.isAssigned();
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the process with given pid is DorlevelRestService64.exe
        /// </summary>
        /// <param name="pPid">Id of the process</param>
        /// <returns>true if the process is the service</returns>
        private bool IsServiceProcess(int pPid)
        {
            try
            {
                using (Process proc = Process.GetProcessById(pPid))
                    return string.Equals(Path.GetFileNameWithoutExtension(proc.ProcessName), Path.GetFileNameWithoutExtension(cns_DorlevelRestServiceName), StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Saves DorlevelRestService64.exe pid number to database with start date and port number
        /// </summary>
        /// 
        private void SavePidAndPortInfosToDB()
        {
            LogMe.Add($"{cns_DorlevelRestServiceName} service info is saving to database", LogType.Debug);
            _RestServicePortsRepo.Add(new RestServicePorts
            {
                PID = _Pid,
                USED_PORT = _Port,
                STARTDATE = DateTime.Now,
            });
            LogMe.Add($"{cns_DorlevelRestServiceName} service info saved to database", LogType.Debug);
        }

        /// <summary>
        /// Checks DorlevelRestService64.exe is running correctly 
        /// by sending a request.
        /// </summary>
        /// <returns></returns>
        public bool ServiceHealthCheck()
        {
            LogMe.Add($"{cns_DorlevelRestServiceName} service HealthCheck process is staring", LogType.Debug);
            bool success = false;
            using (var httpClient = new HttpClient())
            {
                var address = GetServiceAddress() + "HealthCheck";
                // Blocks on the result. A refused connection throws here instead of returning
                // false.
                var httpResult = httpClient.GetAsync(address).Result;
                // Any 2xx status counts as healthy. The body is logged either way.
                if (httpResult.IsSuccessStatusCode)
                    success = true;

                LogMe.Add($"{cns_DorlevelRestServiceName} service HealthCheck result : {httpResult.Content.ReadAsStringAsync().Result}", LogType.Debug);
            }
            return success;
        }
        #endregion Public Methods & Functions

        #region Private Methods And Functions


        /// <summary>
        /// Deletes used port of a process from database 
        /// </summary>
        /// <param name="pPort">Port number assigned to process</param>
        private void DeletePortFromDB(int pPort)
        {
            _RestServicePortsRepo.ExecuteCustomSQL($"DELETE FROM TBLRESTSERVICEPORTS WHERE USED_PORT={_Port.ToString()}");
        }

        /// <summary>
        /// Selects an available port for starting a DorlevelRestService64.exe.
        /// Also removes stale port records from database.
        /// </summary>
        private void FindAnAvailablePort()
        {
            // Only the database is consulted. A port with no row is taken as free without probing
            // the operating system.
            var _PortList = _RestServicePortsRepo.ExecuteCustomSQL($"SELECT * FROM TBLRESTSERVICEPORTS WHERE USED_PORT={_Port.ToString()}");
            if (_PortList.isAssigned() && _PortList.Count() > 0)
            {
                // dynamic resolves PID, STARTDATE and USED_PORT at run time. A renamed column
                // fails only when this line runs.
                dynamic _Item = _PortList.ElementAt(0);
                if (IsServiceProcess(_Item.PID))
                {
                    // DateTime.Today is midnight, so this counts whole days from midnight, not
                    // from now. Started on day D at 10:00: on D+3 the gap is 2d14h (Days 2, kept);
                    // on D+4 it is 3d14h (Days 3, killed and the port reused).
                    if (DateTime.Today.Subtract(_Item.STARTDATE).Days > 2) //Process is killed if lifetime is more than 2 days
                    {
                        TerminateProcessByID(_Item.PID);
                        DeletePortFromDB(_Item.USED_PORT);
                    }
                    else
                    {
                        // The port is held by a young live process, so the search tries the next
                        // port and recurses.
                        _Port++;
                        // The check fails only when the gap exceeds 10, so 11 ports are usable.
                        // Starting at 6162, 6172 is the last one tried, and reaching 6173 throws.
                        if ((_Port - _FindPortStartPort) > GetPortRange())
                            throw new Exception($"All available ports for the service are currently in use.[{_FindPortStartPort.ToString()}-{_Port.ToString()}]");

                        FindAnAvailablePort();
                    }
                }
                else
                    DeletePortFromDB(_Item.USED_PORT);
            }
        }

        /// <summary>
        /// Executes DorlevelRestService64.exe on a new process
        /// </summary>
        /// <returns>true if successfully started</returns>

        private bool StartServerProcess()
        {
            // The path is built from the x64 service folder. The process gets no extra working
            // directory.
            return StartProcess(Path.Combine(UtilityExtentions.GetServiceX64FolderPath(), cns_DorlevelRestServiceName), "") > 0;
        }

        /// <summary>
        /// Executes command or a file on a new process without windows shell
        /// </summary>
        /// <param name="pCommand">File path</param>
        /// <param name="workDir">Process working directory</param>
        /// <returns>Pid of the process</returns>
        private int StartProcess(string pCommand, string workDir)
        {
            LogMe.Add($"Starting process, Command : {pCommand} WorkDir : {workDir}", LogType.Debug);
            // UseShellExecute must be false for CreateNoWindow to take effect. The child is told
            // its port as the arguments "PORT <port>", e.g. "PORT 6163". An empty WorkingDirectory
            // leaves the child in this process's current directory.
            var psi = new ProcessStartInfo
            {
                FileName = pCommand,
                Arguments = $"PORT {_Port}",
                WorkingDirectory = workDir,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Disposing the Process object releases only its handle. The child keeps running, and
            // its id is read and kept in _Pid first.
            using (Process proc = new Process { StartInfo = psi })
            {
                proc.Start();
                LogMe.Add($"Started successfully, PId : {proc.Id}", LogType.Debug);
                _Pid = proc.Id;
                return _Pid;
            }
        }

        /// <summary>
        /// Kills a process with given Pid number
        /// </summary>
        /// <param name="processID">Pid number of the process that will be killed</param>
        /// <returns>true if process killed successfully</returns>
        private bool TerminateProcessByID(int processID)
        {
            try
            {
                // Returns false when the process is already gone or cannot be killed. The shown
                // callers ignore the result.
                var p = Process.GetProcessById(processID);
                p.Kill();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// returns port range to find available port for Http service
        /// </summary>
        /// <returns>Poty range for Http service</returns>
        private int GetPortRange()
        {

            // The range is the largest allowed offset from the start port, not a count: 10 allows
            // 11 ports.
            return cns_DorlevelRestServicePortRange;
        }

        #endregion Private Methods And Functions


        #region Http CallBacks

        public NetContextInfo? GetNetContextInfo(OAuthItem authData)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler());
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "GetNetContextInfo");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            // A fresh key is generated for every request, the same way in all four calls.
            httpClient.DefaultRequestHeaders.Add("Trustedkey", LogoCrypt.GenerateKey("YOUR_TRUSTED_KEY"));

            // Build up the data to POST.
            var postData = new List<KeyValuePair<string, string>>();
            postData.Add(new KeyValuePair<string, string>("Company", authData.Company.Name));
            // Only the first branch is sent. An empty Branches list throws here.
            postData.Add(new KeyValuePair<string, string>("BranchCode", authData.Company.Branches[0].Id.ToString()));
            postData.Add(new KeyValuePair<string, string>("SSOUserId", authData.SSOUserId.ToString()));
            postData.Add(new KeyValuePair<string, string>("Password", authData.Password));
            postData.Add(new KeyValuePair<string, string>("DataBaseType", ((int)ConnectionHelper.Self.DbProvider).ToString()));
            postData.Add(new KeyValuePair<string, string>("DB_UserName", ConnectionHelper.Self.GetDBUserId()));
            postData.Add(new KeyValuePair<string, string>("DB_PassWord", ConnectionHelper.Self.GetDBUserPassword()));


            FormUrlEncodedContent content = new FormUrlEncodedContent(postData);

            // The status code is not checked. The body is always parsed as a
            // Base64BitServiceResponse, whose IsSuccess decides the result.
            using (HttpResponseMessage response = httpClient.PostAsync(httpClient.BaseAddress, content).Result)
            {
                var responseString = response.Content.ReadAsStringAsync().Result;
                var serviceResponse = NtMblJSonSerializer<Base64BitServiceResponse>.DeSerialize(responseString);
                NetContextInfo? netContextParam = null;
                if (serviceResponse.IsSuccess)
                {
                    // DataJson holds the payload as a nested JSON string, so it is deserialized a
                    // second time.
                    netContextParam = NtMblJSonSerializer<NetContextInfo>.DeSerialize(serviceResponse.DataJson);
                }
                else
                    LogMe.Add($"Getting NetContextInfo unsuccessful : {serviceResponse.ErrorDescription}", LogType.Info);

                return netContextParam;
            }
        }


        public ExecuteSqlResponse ExecuteSql(string pSql, string pNetSessionInfoJson)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler());
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "ExecuteSql");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            httpClient.DefaultRequestHeaders.Add("Trustedkey", LogoCrypt.GenerateKey("YOUR_TRUSTED_KEY"));

            // Build up the data to POST.
            ExecuteSqlRequest _Data = new ExecuteSqlRequest(pSql, pNetSessionInfoJson);
            using (HttpResponseMessage response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(NtMblJSonSerializer<ExecuteSqlRequest>.Serialize(_Data), Encoding.UTF8, "application/json")).Result)
            {
                var responseString = response.Content.ReadAsStringAsync().Result;
                var serviceResponse = NtMblJSonSerializer<Base64BitServiceResponse>.DeSerialize(responseString);
                // Returns null when the helper reports failure. Unlike GetNetContextInfo, nothing
                // is logged.
                ExecuteSqlResponse executeSqlResponse = null;
                if (serviceResponse.IsSuccess)
                {
                    executeSqlResponse = NtMblJSonSerializer<ExecuteSqlResponse>.DeSerialize(serviceResponse.DataJson);
                }
                return executeSqlResponse;
            }
        }

        public GetUserAuth64BitServiceResponse GetUserAuths(string pNetSessionInfoJson, int[][] pModuleProgramNoPairs)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler());
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "UserAuth");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            httpClient.DefaultRequestHeaders.Add("Trustedkey", LogoCrypt.GenerateKey("YOUR_TRUSTED_KEY"));

            // Build up the data to POST.
            GetUserAuth64BitServiceRequest _Data = new GetUserAuth64BitServiceRequest(pNetSessionInfoJson, pModuleProgramNoPairs);
            using (HttpResponseMessage response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(NtMblJSonSerializer<GetUserAuth64BitServiceRequest>.Serialize(_Data), Encoding.UTF8, "application/json")).Result)
            {
                var responseString = response.Content.ReadAsStringAsync().Result;
                // The response is deserialized directly into the result type and returned as is,
                // without the IsSuccess check the two calls above do.
                return NtMblJSonSerializer<GetUserAuth64BitServiceResponse>.DeSerialize(responseString);
            }
        }

        public WorkFlowsChangeStatus64BitServiceResponse WorkflowsChangeStatus(string pNetSessionInfoJson, WorkFlowsChangeStatusRequest pChangeWorkFlowStatusParam)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler());
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "ChangeWorkFlowStatus");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            httpClient.DefaultRequestHeaders.Add("Trustedkey", LogoCrypt.GenerateKey("YOUR_TRUSTED_KEY"));

            // Build up the data to POST.
            WorkFlowsChangeStatus64BitServiceRequest _Data = new WorkFlowsChangeStatus64BitServiceRequest(pNetSessionInfoJson, pChangeWorkFlowStatusParam);
            using (HttpResponseMessage response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(NtMblJSonSerializer<WorkFlowsChangeStatus64BitServiceRequest>.Serialize(_Data), Encoding.UTF8, "application/json")).Result)
            {
                var responseString = response.Content.ReadAsStringAsync().Result;
                // Like GetUserAuths, the whole response is returned unwrapped. The caller has to
                // judge success from it.
                return NtMblJSonSerializer<WorkFlowsChangeStatus64BitServiceResponse>.DeSerialize(responseString);
            }
        }

        #endregion Http CallBacks

    }
}
