/*
 * Static helpers that talk to a REST API. Each call builds a RestClient from the shared URL plus a
 * route, sends JSON or named parameters, logs the outcome, and turns failures into null,
 * Guid.Empty or false instead of throwing. GetPartnerId and GetDiskId look a record up by name
 * and, when the body parses to null, create it through a private set* POST and parse the id that
 * comes back. The classes after RESTService are the JSON shapes sent and received, matched to the
 * API by property name.
 */
using Newtonsoft.Json;
using NLog;
using RestSharp;
using PelraTra.Entities;
using ELDEVEXMain.views;
using IxviVo.entities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ZenbeRix
{
    public class RESTService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every method appends its route to this mutable static, so it must end with a slash, as
        /// in URL + "Event/AddEvent". Changing it at run time redirects every later call.
        /// </summary>
        public static string URL = "https://bodycamapi.example/api/";

        public DockView CurrentView { get; set; }

        public void Start(string file, DockView currentView)
        {
            Task.Factory.StartNew(() => CopyFileTask(file, currentView));
        }

        private static void CopyFileTask(string file, DockView currentView)
        {
            RESTService obj = new RESTService();
            obj.CurrentView = currentView;
            obj.Start(file, currentView);
        }

        /// <summary>
        /// Copies five fields from each Evento into an EventViewModel and posts the whole list as
        /// one JSON array in a single request. An empty list still sends "[]". Nothing is returned,
        /// so failures show only in the log.
        /// </summary>
        public static void CreateEvent(List<Evento> eventos)
        {
            try
            {
                var eventosViewModel = new List<EventViewModel>();
                foreach (var evento in eventos)
                {
                    eventosViewModel.Add(new EventViewModel()
                    {
                        Camera = evento.Camera,
                        EventDate = evento.EventDate,
                        EventType = evento.EventType,
                        Team = evento.Team,
                        CompanyId = evento.CompanyId
                    });
                }

                Logger.Info("CreateEvent | Criando Eventos");

                var client = new RestSharp.RestClient(URL + "Event/AddEvent");
                // NullValueHandling.Ignore leaves out null reference properties. Value types such
                // as Guid and DateTime are always written, even when unset.
                var request = new RestSharp.RestRequest(Method.POST)
                    .AddHeader("content-type", "application/json")
                    .AddParameter("application/json",
                    JsonConvert.SerializeObject(eventosViewModel, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }), RestSharp.ParameterType.RequestBody);
                var response = client.Execute(request);
                // Only 200 counts as success here, so a 201 or 204 reply is also logged as an
                // error.
                if (response.StatusCode != HttpStatusCode.OK)
                    Logger.Error($"CreateEvent | Erro HTTP ao enviar eventos ao servidor : {URL} | {response.StatusCode}");
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "CreateEvent |Erro de comunicao com servidor: " + URL);
            }
        }

        public static void GetStatusFirmwareInfo(Guid CompanyId, string FileName)
        {
            try
            {
                Logger.Info($"GetLatestVersion | Busca de versão: {CompanyId}");
                var client = new RestSharp.RestClient(URL + "SmartUpdate/GetStatusFirmwareInfo/");
                var request = new RestSharp.RestRequest(Method.PUT).AddHeader("content-type", "application/json");
                var response = client.Execute(request);
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetLatestVersion |Erro de comunicao com servidor: " + URL);
            }
        }

        /// <summary>
        /// Consulta os dados da ultima versão de FIRMWARE da Parceira
        /// </summary>
        public static byte[] GetLatestVersion(Guid CompanyId)
        {
            try
            {
                Logger.Info($"GetLatestVersion | Busca de versão: {CompanyId}");
                // Guid.ToString() gives the hyphenated 36-character form, which becomes the last
                // path segment.
                var client = new RestSharp.RestClient(URL + "SmartUpdate/GetByCompanyId/" + CompanyId.ToString());

                var request = new RestSharp.RestRequest(Method.GET).AddHeader("content-type", "application/json");
                var response = client.Execute(request);

                // Only a 200 OK body is the firmware; an error status or an exception returns null.
                return response.StatusCode == HttpStatusCode.OK ? response.RawBytes : null;
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetLatestVersion |Erro de comunicao com servidor: " + URL);
                return null;
            }
        }

        /// <summary>
        /// Consulta os dados da ultima versão de FIRMWARE da Parceira
        /// </summary>
        public static SmartUpdateViewModel GetFirmwareInfo(Guid CompanyId)
        {
            try
            {
                Logger.Info($"GetLatestVersion | Busca de versão: {CompanyId}");
                // The company id goes into the path, and the request is a GET that reads the body
                // back.
                var client = new RestSharp.RestClient(URL + "SmartUpdate/GetStatusFirmwareInfo/" + CompanyId.ToString());

                var request = new RestSharp.RestRequest(Method.GET).AddHeader("content-type", "application/json");
                var response = client.Execute(request);

                // The body is parsed whatever the status code. Text that is not JSON for this
                // shape throws, and the catch turns that into null. Status accepts either the
                // numbers 0 and 1 or the names Inactive and Active, through Json.NET's default
                // enum handling.
                return JsonConvert.DeserializeObject<SmartUpdateViewModel>(response.Content);
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetLatestVersion |Erro de comunicao com servidor: " + URL);
                return null;
            }
        }

        /// <summary>
        /// Looks the partner up, or creates it. It returns the existing id, the newly created id,
        /// or Guid.Empty on any exception, including one thrown while creating.
        /// </summary>
        public static Guid GetPartnerId(string partnerName)
        {
            try
            {
                Logger.Info("GetPartnerId | Busca de Parceira: " + partnerName);
                // The name is put into the path exactly as given.
                var client = new RestSharp.RestClient(URL + "Partner/partnerByName/" + partnerName);

                var request = new RestSharp.RestRequest(Method.GET).AddHeader("content-type", "application/json");
                var response = client.Execute(request);
                // A request that got no answer is a failure, not an unknown partner.
                if (response.ErrorException != null)
                    throw response.ErrorException;

                // A body that parses to null counts as "not registered" and leads to creation
                // below. A transport error has already been rethrown above, so it cannot reach
                // this point.
                var company = JsonConvert.DeserializeObject<Company>(response.Content);

                if (company != null)
                {
                    Logger.Info("GetPartnerId | Busca de Parceira: ENCONTRADO");
                    return company.Id;
                }

                Logger.Error("GetPartnerId | Parceira não cadastrado: " + partnerName);
                // setPartnerId returns the reply body with its quotes removed, so a JSON string
                // holding a GUID becomes the bare 36-character GUID. If the body is not a GUID,
                // Guid.Parse throws FormatException, which the catch turns into Guid.Empty.
                var newPartnerId = setPartnerId(partnerName);
                return Guid.Parse(newPartnerId);
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetPartnerId |Erro de comunicao com servidor: " + URL);
                // Guid.Empty is the failure value, so callers must test for it rather than expect
                // an exception.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Lookup only, with no create step. An unknown dock and a failed parse both give
        /// Guid.Empty.
        /// </summary>
        public static Guid GetDockstationId(string dockstationName, Guid companyId)
        {
            try
            {
                Logger.Info("GetDockstationId | Busca de Dock: " + dockstationName);
                var client = new RestSharp.RestClient(URL + "Dockstation/GetByName");

                // Code and CompanyId are sent as named request parameters, not as a serialized
                // JSON body like the other POST calls.
                var request = new RestSharp.RestRequest(Method.POST)
                    .AddHeader("content-type", "application/json")
                    .AddParameter("Code", dockstationName)
                    .AddParameter("CompanyId", companyId);
                // The result comes only from parsing the body. The status code is not checked.
                var response = client.Execute(request);

                var dock = JsonConvert.DeserializeObject<Dock>(response.Content);

                if (dock != null)
                {
                    Logger.Info("GetDockstationId | Busca de Dock: ENCONTRADO");
                    return dock.Id;
                }

                return Guid.Empty;
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetDockstationId | Erro de comunicao com servidor: " + URL);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Looks the disk up, or creates it, in the same way as GetPartnerId. Here the new disk is
        /// linked to dockId.
        /// </summary>
        public static Guid GetDiskId(Guid dockId, string hardDisk)
        {
            try
            {
                Logger.Info("GetDiskId | Busca de Disco: " + hardDisk);
                var client = new RestSharp.RestClient(URL + "Disk/DiskByName");

                // On a GET, RestSharp's name and value parameters are added to the query string.
                var request = new RestSharp.RestRequest(Method.GET)
                    .AddHeader("content-type", "application/json")
                    .AddParameter("name", hardDisk)
                    .AddParameter("DockId", dockId);

                var response = client.Execute(request);
                // A request that got no answer is a failure, not an unknown disk.
                if (response.ErrorException != null)
                    throw response.ErrorException;

                var disk = JsonConvert.DeserializeObject<Disks>(response.Content);

                if (disk != null)
                {
                    Logger.Info("GetDiskId | Busca de Disco: ENCONTRADO");
                    return disk.Id;
                }

                Logger.Error("GetDiskId | Disco não cadastrado : " + hardDisk);

                var newDiskId = setDiskId(dockId, hardDisk);
                return Guid.Parse(newDiskId);
            }
            catch (Exception)
            {
                // Every failure ends here without a log entry: transport errors, parse errors, and
                // exceptions from setDiskId or Guid.Parse. All of them give Guid.Empty.
                return Guid.Empty;
            }
        }


        /// <summary>
        /// Has no try block, so any exception, such as a null Content, reaches GetPartnerId's
        /// catch. The reply body is expected to be the new id as a JSON string.
        /// </summary>
        private static string setPartnerId(string companyName)
        {
            Logger.Error("setPartnerId | Criando Parceira não cadastrada: " + companyName);

            // Id is not set, so it is sent as Guid.Empty. The new id comes from the reply, not
            // from this object.
            var company = new Company()
            {
                Name = companyName,
                Contact = "Contato 01",
                Email = companyName + "@teste.com.br",

            };
            var client = new RestSharp.RestClient(URL + "Partner");
            // The timeout is in milliseconds, so this call gives up after 1.5 seconds. The other
            // clients in this class keep RestSharp's default.
            client.Timeout = 1500;
            var request = new RestSharp.RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(company, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }), RestSharp.ParameterType.RequestBody);
            RestSharp.IRestResponse response = client.Execute(request);

            // Removes every double quote, so the JSON string "\"abc\"" becomes abc.
            return response.Content.Replace("\"", "");
        }

        private static string setDockId(string dockstationName)
        {
            Logger.Error("setDockId | Criando não cadastrado : " + dockstationName);

            var dock = new Dock()
            {
                code = dockstationName,
                CompanyId = ZenbeRix.Copy.CopyService.CompanyID
            };
            var client = new RestSharp.RestClient(URL + "Dockstation");
            var request = new RestSharp.RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(dock, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }), RestSharp.ParameterType.RequestBody);
            RestSharp.IRestResponse response = client.Execute(request);

            return response.Content.Replace("\"", "");
        }

        /// <summary>
        /// Has no try block, so exceptions reach GetDiskId's catch. lengthGB starts at 0, and the
        /// Id and date fields go out at their defaults, because Ignore only skips nulls.
        /// </summary>
        private static string setDiskId(Guid dockId, string hardDisk)
        {
            Logger.Error("setDiskId | Criando não cadastrado : " + hardDisk);

            var disk = new Disks()
            {
                dockstationId = dockId,
                name = hardDisk,
                lengthGB = 0
            };
            var client = new RestSharp.RestClient(URL + "Disk");
            var request = new RestSharp.RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(disk, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }), RestSharp.ParameterType.RequestBody);
            RestSharp.IRestResponse response = client.Execute(request);

            return response.Content.Replace("\"", "");
        }


        /// <summary>
        /// Posts the whole DiskFileInfo as one JSON body. It returns true only for a 200 reply, and
        /// false for any other status or any exception.
        /// </summary>
        public static bool SyncAllFiles(DiskFileInfo diskFileInfo)
        {
            try
            {
                var client = new RestSharp.RestClient(URL + "File/All");
                var request = new RestSharp.RestRequest(Method.POST);
                request.AddHeader("content-type", "application/json");
                var json = JsonConvert.SerializeObject(diskFileInfo, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });

                request.AddParameter("application/json", json, RestSharp.ParameterType.RequestBody);
                RestSharp.IRestResponse response = client.Execute(request);

                // Logs the full JSON body at Info level, so the size of this log entry grows with
                // the size of diskFileInfo.
                Logger.Info($"SyncAllFiles | CORPO : {json} | URL : {client.BaseUrl} | RESPONSE : {response.StatusCode}");
                if (response.StatusCode != HttpStatusCode.OK)
                    Logger.Error($"SyncAllFiles | Erro HTTP ao sincronizar arquivos com servidor : {URL} | {response.StatusCode}");

                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                Logger.Error("SyncAllFiles | ERRO FATAL ao sincronizar arquivos com servidor : " + URL, e);
                return false;
            }
        }
    }

    /// <summary>
    /// Json.NET matches property names without regard to case when it deserializes, so lower-case
    /// names such as code still bind to the API's fields.
    /// </summary>
    public class Dock
    {
        public Guid Id { get; set; }

        public string code { get; set; }

        public int lastTotalLength { get; set; }

        public int lastUsageLength { get; set; }

        public DateTime dtActivation { get; set; }

        public DateTime dtLastSeen { get; set; }

        public DateTime dtLastCopy { get; set; }

        public Disks disks { get; set; }

        public object Company { get; set; }

        public Guid CompanyId { get; set; }

        public DateTime creationDate { get; set; }

        public bool excluded { get; set; }
    }

    /// <summary>
    /// When posted from setDiskId, only dockstationId, name and lengthGB are set. Id is sent as
    /// Guid.Empty, and the dates are sent as DateTime.MinValue.
    /// </summary>
    public class Disks
    {
        public Guid Id { get; set; }

        public string name { get; set; }

        public int lengthGB { get; set; }

        public DateTime dtLastCopy { get; set; }

        public Guid dockstationId { get; set; }

        public object dockstation { get; set; }

        public Files files { get; set; }

        public DateTime creationDate { get; set; }
    }

    public class Files
    {
        public Guid Id { get; set; }

        public string name { get; set; }

        public string extension { get; set; }

        public string fullPath { get; set; }

        public string directoryName { get; set; }

        public DateTime dtCopy { get; set; }

        public DateTime lastAccessTime { get; set; }

        public DateTime lastWriteTime { get; set; }

        public DateTime dtStartRecord { get; set; }

        public DateTime dtEndRecord { get; set; }

        public int hashCode { get; set; }

        public object checksum { get; set; }

        public int length { get; set; }

        public Guid cameraId { get; set; }

        public object camera { get; set; }

        public Guid diskId { get; set; }

        public object disk { get; set; }

        public Guid id { get; set; }

        public DateTime creationDate { get; set; }

        public bool excluded { get; set; }


    }

    /// <summary>
    /// GetPartnerId reads this back from the API, and setPartnerId posts it. Only Id is used from
    /// the lookup reply.
    /// </summary>
    public class Company
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Contact { get; set; }

        public string Email { get; set; }
    }

    /// <summary>
    /// The shape GetFirmwareInfo deserializes into. Here Status is the EStatus enum, while
    /// SmartUpdate.Status is a bool.
    /// </summary>
    public class SmartUpdateViewModel
    {
        public Guid Id { get; set; }

        public DateTime CreationDate { get; set; }

        public EStatus Status { get; set; }

        public string FileName { get; set; }

        public string Description { get; set; }

        public DateTime DueDate { get; set; }

        public Int64 Length { get; set; }

        public string UserId { get; set; }

        public Company Company { get; set; }

        public Guid CompanyId { get; set; }
    }

    public class SmartUpdate
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }

        public byte[] Firmware { get; set; }

        public string Description { get; set; }

        public DateTime DueDate { get; set; }

        public Int64 Length { get; set; }

        public bool Status { get; set; }

        public Company Company { get; set; }

        public Guid CompanyId { get; set; }

        public string UserId { get; set; }

        public DateTime creationDate { get; set; }

        public bool excluded { get; set; }
    }

    /// <summary>
    /// State of a firmware file on the API.
    /// </summary>
    public enum EStatus
    {
        /// <summary>
        /// Has the default underlying value 0, and Active has 1, so a JSON integer status maps to
        /// these members.
        /// </summary>
        Inactive,
        Active
    }
}
