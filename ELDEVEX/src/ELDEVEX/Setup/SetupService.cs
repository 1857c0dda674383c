/*
 * Keeps the settings XML and a per-resolution GUI layout XML in the working directory in step with
 * the static ELDEVEXMainConfig. ReadXMLConfig has to run first. It fills _Configuration from the
 * file, validates the three output folders, copies every setting into ELDEVEXMainConfig, then
 * calls ReloadGuiXml to load _GuiModel for the chosen resolution. GetParam, SetParam and the image
 * tag methods work on those two loaded models. UpdateXMLConfig copies ELDEVEXMainConfig back into
 * them and rewrites both files. Common supplies the indented serializer used for those writes.
 */
using ELDEVEX.Services.Extensions;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Linq;
using NLog;
using PelraTra.Constants;
using PelraTra.Entities;
using ZenbeRix.Report;
using System.Threading;


namespace ELDEVEX.Setup
{
    /// <summary>
    /// Serialize and Deserialize here are the indented, settings-file variants. SetupService calls
    /// them through the class name so they do not clash with XmlExtension's same-named methods.
    /// </summary>
    public static class Common
    {
        public static string Serialize<T>(this T body) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            string xmlString = "";
            using (var stringWriter = new StringWriter())
            {
                var xmlWriterSettings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, Encoding = Encoding.GetEncoding("ISO-8859-1") };
                // Drops namespace declarations repeated on nested elements, so each prefix is
                // declared at most once.
                xmlWriterSettings.NamespaceHandling = System.Xml.NamespaceHandling.OmitDuplicates;
                using (var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    serializer.Serialize(xmlWriter, body);
                    // XmlSerializer adds the xsi and xsd namespace declarations to the root
                    // element. Removing those exact strings leaves the written file free of them.
                    xmlString = stringWriter.ToString().Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "");
                    xmlString = xmlString.Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "");

                }
            }
            return xmlString;
        }
        public static T Deserialize<T>(this string input) where T : class, new()
        {
            // The root is always "configuration" whatever T is, so this only fits types written as
            // the settings root.
            XmlRootAttribute xRoot = new XmlRootAttribute { ElementName = "configuration", IsNullable = true };
            var serializer = new XmlSerializer(typeof(T), xRoot);


            using (var stringReader = new StringReader(input))
            {
                return (T)serializer.Deserialize(stringReader);
            }
        }
    }
    /// <summary>
    /// Loads and saves the application settings file and the resolution-specific GUI layout, and
    /// copies values between them and ELDEVEXMainConfig.
    /// </summary>
    public class SetupService
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set only by GetGuiXML and holds the file name it last chose.
        /// </summary>
        private string xmlResolution;



        public string XmlFileName { get; set; }
        public string XmlGuiFileName { get; set; }

        /// <summary>
        /// Null until ReadXMLConfig succeeds. GetParam then returns an empty string, while SetParam
        /// and UpdateXMLConfig throw.
        /// </summary>
        public Configuration _Configuration { get; set; }
        /// <summary>
        /// Filled by ReloadGuiXml, and the image tag methods below require it.
        /// </summary>
        public UX.GuiViewModel _GuiModel { get; set; }

        /// <summary>
        /// Saves through SetParam, which changes only keys the file already has. A missing key is
        /// logged and not written, so the saved file keeps its original set of keys.
        /// </summary>
        public bool UpdateXMLConfig()
        {
            SetParam("VIDEO_FOLDER", ELDEVEXMainConfig.CONFIG_PATH_VIDEOS);
            SetParam("REPORT_FOLDER", ELDEVEXMainConfig.CONFIG_PATH_REPORT);
            SetParam("LOG_FOLDER", ELDEVEXMainConfig.CONFIG_PATH_LOG);
            SetParam("PARCEIRA", ELDEVEXMainConfig.CONFIG_PARCEIRA);
            SetParam("DOCKSTATION", ELDEVEXMainConfig.CONFIG_DOCKSTATION);
            SetParam("BASE", ELDEVEXMainConfig.CONFIG_BASE);
            SetParam("STATIONTYPE", ELDEVEXMainConfig.CONFIG_STATIONTYPE);
            // Booleans are stored lowercase because ReadXMLConfig compares them with "true";
            // TRIALENABLE, by contrast, is stored as uppercase "TRUE" or "FALSE".
            SetParam("DELETE_ORIGIN", ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN.ToString().ToLower());
            SetParam("SOUND_ENABLE", ELDEVEXMainConfig.CONFIG_SOUND_ENABLE.ToString().ToLower());
            // The trial key is uppercased and then encrypted, and ReadXMLConfig decrypts it. The
            // stored text changes on every save even when the key does not, because each
            // encryption uses a new salt and IV.
            SetParam("TRIALKEY", ELDEVEXHash.Encrypt(ELDEVEXMainConfig.CONFIG_TRIALKEY.ToString().ToUpper(), "CHANGE_ME_PASSPHRASE"));
            SetParam("SMARTUPDATE_ENABLE", ELDEVEXMainConfig.CONFIG_SMARTUPDATE_ENABLE .ToString().ToLower());

            if (!String.IsNullOrEmpty(ELDEVEXMainConfig.CONFIG_TRIALKEY))
            {
                IActivationService _activationService = new ActivationService();
                _activationService.CreateInstallationFile();
                SetParam("TRIALENABLE", true.ToString().ToUpper());
            }
            else
            {
                SetParam("TRIALENABLE", false.ToString().ToUpper());
            }
            
            SetParam("RESOLUTION", ELDEVEXMainConfig.CONFIG_RESOLUTION.ToString());

            var body = Common.Serialize(_Configuration);
            var pathxml = Path.Combine(Directory.GetCurrentDirectory(), XmlFileName);
            Logger.Info(body);
            Logger.Info(pathxml);
            Logger.Info(XmlFileName);
            
            // Clears attributes such as read-only so the overwrite can succeed. This throws if the
            // settings file does not exist, since nothing here creates it.
            File.SetAttributes(pathxml, FileAttributes.Normal);
            File.WriteAllText(pathxml, body);

            /*GUI MODEL*/
            SetGUIParamByTag("IMG_CLIENTE2", ELDEVEXMainConfig.CONFIG_GUI_IMAGE_SUPERIORLOGO);
            SetGUIParamByTag("IMG_CLIENTE1", ELDEVEXMainConfig.CONFIG_GUI_IMAGE_BOTTOMLOGO);
            var guibody = Common.Serialize(_GuiModel);

            // The in-memory layout goes to the file for the current CONFIG_RESOLUTION. If the
            // resolution changed since ReloadGuiXml, that differs from the file the layout was
            // read from.
            string xmlres = GetGuiXML(ELDEVEXMainConfig.CONFIG_RESOLUTION);
            var guipathxml = Path.Combine(Directory.GetCurrentDirectory(), xmlres);
            Logger.Info("GUIMODEL FILE: " + xmlres);
            Logger.Info("GUIMODEL BODY: " + guibody);
            File.WriteAllText(guipathxml, guibody);

            return true;
        }

        /// <summary>
        /// Returns false when the file cannot be read or parsed, when a required key is missing,
        /// when the GUI layout fails to load, or when an output folder is unusable and refreshXml
        /// is false. ELDEVEXMainConfig may already be partly updated by then.
        /// </summary>
        public bool ReadXMLConfig(bool refreshXml)
        {
            try
            {
                var pathxml = Path.Combine(Directory.GetCurrentDirectory(), XmlFileName);
                Thread.Sleep(50);
                var result = File.ReadAllText(pathxml);
                _Configuration = Common.Deserialize<Configuration>(result);
                // API_URL is optional. Without it RESTService.URL keeps whatever value it already
                // had.
                if (GetParam("API_URL") != null)
                    ZenbeRix.RESTService.URL = GetParam("API_URL");

                // All three folders are checked in order and the check stops at the first failure.
                // Because !refreshXml is tested last, a refresh still creates the folders and
                // writes the test files even though it ignores the results.
                if (ValidatePathAndDisk(GetParam("VIDEO_FOLDER")) && ValidatePathAndDisk(GetParam("REPORT_FOLDER")) && ValidatePathAndDisk(GetParam("LOG_FOLDER")) && !refreshXml)
                {
                    ELDEVEXMainConfig.CONFIG_PATH_VIDEOS = GetParam("VIDEO_FOLDER");
                    ELDEVEXMainConfig.CONFIG_PATH_REPORT = GetParam("REPORT_FOLDER");
                    ELDEVEXMainConfig.CONFIG_PATH_LOG = GetParam("LOG_FOLDER");
                    Logger.Info("Local para armazenar selecionado no SetUp é válido, encontrado com sucesso!");
                }
                else if (refreshXml)
                {
                    // On refresh the paths are taken from the file whether or not they passed
                    // validation.
                    ELDEVEXMainConfig.CONFIG_PATH_VIDEOS = GetParam("VIDEO_FOLDER");
                    ELDEVEXMainConfig.CONFIG_PATH_REPORT = GetParam("REPORT_FOLDER");
                    ELDEVEXMainConfig.CONFIG_PATH_LOG = GetParam("LOG_FOLDER");
                }
                else
                {
                    // For example, if VIDEO_FOLDER sits on a removed drive, ValidatePathAndDisk
                    // returns false and no further settings are loaded.
                    Logger.Fatal("Disco de saída removido. Erro Fatal !");
                    return false;
                }

                ELDEVEXMainConfig.CONFIG_PARCEIRA = GetParam("PARCEIRA");
                ELDEVEXMainConfig.CONFIG_DOCKSTATION = GetParam("DOCKSTATION");
                ELDEVEXMainConfig.CONFIG_BASE = GetParam("BASE");
                ELDEVEXMainConfig.CONFIG_STATIONTYPE = GetParam("STATIONTYPE");
                // GetParam returns null for a missing key, so ToLower throws and the method
                // returns false. These three keys are therefore required, and any value other than
                // "true" in any case reads as false.
                ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN = GetParam("DELETE_ORIGIN").ToLower() == "true";
                ELDEVEXMainConfig.CONFIG_SOUND_ENABLE = GetParam("SOUND_ENABLE").ToLower() == "true";
                ELDEVEXMainConfig.CONFIG_SMARTUPDATE_ENABLE = GetParam("SMARTUPDATE_ENABLE").ToLower() == "true";
                
                // ToInt turns a missing or non-numeric value into 0. GetGuiXML maps any value that
                // matches none of its cases to gui_1024.xml.
                ELDEVEXMainConfig.CONFIG_RESOLUTION = GetParam("RESOLUTION").ToInt();
                // Decrypt returns its input on failure. A missing key gives null, and a value that
                // is not valid Base64 is used as it stands.
                ELDEVEXMainConfig.CONFIG_TRIALKEY = ELDEVEXHash.Decrypt(GetParam("TRIALKEY"), "CHANGE_ME_PASSPHRASE");


                IActivationService _activationService = new ActivationService();
                ELDEVEXMainConfig.CONFIG_TRIALDATE = _activationService.GetTrialDate();
                // Runs after CONFIG_RESOLUTION is set so the matching layout file is read. Its
                // exceptions are caught below and also make this method return false.
                ReloadGuiXml();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Erro ao ler XML");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Proves a folder is writable by creating it, writing and checking a test file, then
        /// deleting it. Any teste.txt already there is overwritten and removed. Write errors
        /// propagate to the caller, where ReadXMLConfig turns them into false.
        /// </summary>
        public bool ValidatePathAndDisk(string path)
        {
            ZenbeRix.Copy.CopyService.CreateDirSafe(path);

            if (!Directory.Exists(path))
                return false;
            string filename = Path.Combine(path, "teste.txt");
            File.WriteAllText(filename, "Texto de teste");
            Thread.Sleep(100);
            if (!File.Exists(filename))
                return false;

            File.Delete(filename);
            return true;
        }
        public void ReloadGuiXml()
        {
            var guixml = GetGuiXML(ELDEVEXMainConfig.CONFIG_RESOLUTION);
            string guiresult = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), guixml));
            Logger.Info("GUIMODEL FILE: " + guixml);
            Logger.Info("GUIMODEL BODY: " + guiresult);

            // Uses XmlExtension's Deserialize with the root name "gui", because Common.Deserialize
            // always expects "configuration".
            _GuiModel = guiresult.Deserialize<UX.GuiViewModel>("gui");
            // GetImageParamByTag returns null when the DOCKVIEW view or the tag is absent. Reading
            // Image_name then throws, and the exception leaves this method.
            ELDEVEXMainConfig.CONFIG_GUI_IMAGE_SUPERIORLOGO = GetImageParamByTag("IMG_CLIENTE2").Image_name;
            ELDEVEXMainConfig.CONFIG_GUI_IMAGE_BOTTOMLOGO = GetImageParamByTag("IMG_CLIENTE1").Image_name;
            // Reads the first view's animations, so the layout needs at least one view holding an
            // anims list.
            Logger.Info(String.Format("GUIMODEL ANIM COUNT: {0}", _GuiModel.Views.View[0].Assets.Anims.Anim.Count));
        }
        /// <summary>
        /// The 16- and 32-slot layouts get a "-16" or "-32" suffix on the width's file name, while
        /// 8-slot layouts use the width alone.
        /// </summary>
        public string GetGuiXML(int resolution)
        {
            switch (resolution)
            {
                case Resolution._800_600_8_SLOTS:
                    xmlResolution = "gui_800.xml";
                    break;
                case Resolution._1024_768_8_SLOTS:
                    xmlResolution = "gui_1024.xml";
                    break;
                case Resolution._1280_1024_8_SLOTS:
                    xmlResolution = "gui_1280.xml";
                    break;
                case Resolution._1366_768_8_SLOTS:
                    xmlResolution = "gui_1366.xml";
                    break;
                case Resolution._1920_1080_8_SLOTS:
                    xmlResolution = "gui_1920.xml";
                    break;
                case Resolution._1920_1080_16_SLOTS:
                    xmlResolution = "gui_1920-16.xml";
                    break;
                case Resolution._1366_768_16_SLOTS:
                    xmlResolution = "gui_1366-16.xml";
                    break;
                case Resolution._1280_1024_16_SLOTS:
                    xmlResolution = "gui_1280-16.xml";
                    break;
                case Resolution._1920_1080_32_SLOTS:
                    xmlResolution = "gui_1920-32.xml";
                    break;
                // Unknown values, including 0 from a missing RESOLUTION setting unless a constant
                // equals it, fall back to the 1024 layout.
                default:
                    xmlResolution = "gui_1024.xml";
                    break;
            }
            // Logs the resolution passed in, not the chosen file name.
            Logger.Info(String.Format("GetGuiXML resolution out:{0}", resolution));

            return xmlResolution;
        }

        /// <summary>
        /// Returns the value of the first add element whose key matches exactly, with case
        /// counting. A missing key gives null. An exception, for example before any configuration
        /// is loaded, gives an empty string after logging.
        /// </summary>
        public string GetParam (string Tag)
        {
            try
            {
                return _Configuration.AppSettings.Add.FirstOrDefault(x => x.Key == Tag)?.Value;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "FATAL ERROR: Tag " + Tag + " não encontrada.");
                return string.Empty;
            }
        }
        /// <summary>
        /// Changes only the first entry with this key and never adds one. It has no exception
        /// handling, so it throws when _Configuration is not loaded.
        /// </summary>
        public void SetParam(string key, string value)
        {
            var tag = _Configuration.AppSettings.Add.FirstOrDefault(x => x.Key == key);
            if (tag != null)
                tag.Value = value;
            else
            {
                Logger.Error("FATAL ERROR: key " + key + " não configurado.");
            }
        }

        public UX.Img GetImageParamByTag(string Tag)
        {
            // Image tags are looked up only in the view named DOCKVIEW.
            var view = _GuiModel.Views.View.FirstOrDefault(v => v.Name.Equals("DOCKVIEW"));
            if (view != null)
            {
                return view.Assets.Images.Img.FirstOrDefault(i => i.Name.Equals(Tag));
            }
            else
            {
                Logger.Error("FATAL ERROR: GUI TAG " + Tag + " não configurado.");
            }

            // Null for a missing DOCKVIEW and, from the lookup above, for a missing tag.
            return null;
        }
        public void SetGUIParamByTag(string Tag, string value)
        {
            var view = _GuiModel.Views.View.FirstOrDefault(v => v.Name.Equals("DOCKVIEW"));
            if (view != null)
            {
                // A tag absent from DOCKVIEW throws NullReferenceException here, because the
                // lookup result is used directly. That exception leaves UpdateXMLConfig after the
                // settings file has already been written.
                view.Assets.Images.Img.FirstOrDefault(i => i.Name.Equals(Tag)).Image_name = value;
            }
            else
            {
                Logger.Error("FATAL ERROR: GUI TAG " + Tag + " não configurado.");
            }
        }
    }
}
