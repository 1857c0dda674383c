/*
 * Starts the application. It loads the XML config and the trial data, creates the working folders
 * and picks a window size from the RESOLUTION app setting. It can switch the display mode, then
 * hosts an SFML RenderWindow inside a WinForms control. A hand-written loop pumps WinForms and
 * SFML events and redraws every registered view each frame until the form is hidden. SFML input
 * events go to the static handlers below, and key events are handed CurrentView. Failures,
 * including the removed-disk and expired-trial cases, end in the outer catch, and the finally
 * block restores the display resolution read at start-up.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SFML.Graphics;
using SFML.System;
using IxviVo.core.form;
using ELDEVEXMain.core.gui;
using ELDEVEXMain.views;
using ELDEVEX.core.gui;
using ELDEVEX.Setup;
using System.IO;
using ELDEVEX.Services.Process;
using NLog;
using ZenbeRix.Copy;
using ELDEVEX.Services;
using ZenbeRix.Report;
using ZenbeRix;
using PelraTra.Constants;
using PelraTra.Entities;

namespace IxviVo
{
    static class Program
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared static service instances that Main initialises and the render loop queries each
        /// frame.
        /// </summary>
        public static SetupService SetupService { get; set; } = new SetupService();
        public static ActivationService activationService { get; set; } = new ActivationService();
        /// <summary>
        /// Views drawn by the loop, keyed by name. Main adds only "MainView", and Dictionary.Add
        /// throws on a duplicate key, so Main must run once.
        /// </summary>
        public static Dictionary<string, ELDEVEXView> views = new Dictionary<string, ELDEVEXView>();
        /// <summary>
        /// The view that receives keyboard events; Main sets it to the same DockView that it stores
        /// in views.
        /// </summary>
        public static ELDEVEXView CurrentView = null;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Logger.Info("//-----------------------------------------");
            Logger.Info("DORBENOR EASYDOCKING S T A R T E D !!! Version " + ELDEVEXMainConfig.SW_VERSION);

            #region Getting original resolution of PC
            // Read before the try block so that finally can restore this mode even when start-up
            // throws partway.
            var originalResolutionWidth = ScreenService.GetCurrentSettings().dmPelsWidth;
            var originalResolutionHeight = ScreenService.GetCurrentSettings().dmPelsHeight;
            #endregion

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Logger.Info("Settings: Getting XML...");
                #region 
                // The config file is resolved against the current working directory, not the
                // executable's folder. ReadXMLConfig's result is kept in rs and only acted on just
                // before the render loop.
                Program.SetupService.XmlFileName = Path.Combine(Directory.GetCurrentDirectory(), "IxviVo.exe.config");
                bool rs = Program.SetupService.ReadXMLConfig(false);
                activationService.LoadTrialFromConfig();
                #endregion

                CopyService.CreateDirSafe(ELDEVEXMainConfig.CONFIG_PATH_VIDEOS);
                CopyService.CreateDirSafe(ELDEVEXMainConfig.CONFIG_PATH_REPORT);
                CopyService.CreateDirSafe(ELDEVEXMainConfig.CONFIG_PATH_LOG);
                // SmartUpdates is created first, because the next lines open it as a DirectoryInfo
                // and set its attributes.
                CopyService.CreateDirSafe(Path.Combine(Directory.GetCurrentDirectory(), "SmartUpdates"));

                var SUFolder = new DirectoryInfo(Path.Combine(Directory.GetCurrentDirectory(), "SmartUpdates"));
                // Assigning Attributes replaces the whole attribute value with Hidden rather than
                // adding the flag.
                SUFolder.Attributes = FileAttributes.Hidden;

                Logger.Info("Settings: Resolution...");
                // Fallback size, overwritten by every branch of the chain below.
                int width = 800;
                int height = 600;

                #region Obtain Resolution from Setup (DATABASE)
                Form frm = new Form1();

                // Convert.ToInt32 returns 0 for a missing (null) setting and throws
                // FormatException for non-numeric text, which ends start-up in the outer catch.
                int resolution = Convert.ToInt32(ConfigurationManager.AppSettings.Get("RESOLUTION"));

                // Only this first test uses the parsed integer. The remaining branches compare the
                // raw setting string, so "2" gives 1024x768, "5", "6" and "9" give 1920x1080, and
                // any unlisted value gives 1024x768.
                if (resolution == Resolution._800_600_8_SLOTS)
                {
                    Logger.Info("Resolucao Escolhida: Resolution._800_600_8_SLOTS");
                    width = 800;
                    height = 600;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "2")
                {
                    Logger.Info("Resolução de Imagem Tipo 2.");
                    width = 1024;
                    height = 768;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "3")
                {
                    Logger.Info("Resolução de Imagem Tipo 3.");
                    width = 1280;
                    height = 1024;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "4")
                {
                    Logger.Info("Resolução de Imagem Tipo 4.");
                    width = 1366;
                    height = 768;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "5")
                {
                    Logger.Info("Resolução de Imagem Tipo 5.");
                    width = 1920;
                    height = 1080;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "6")
                {
                    Logger.Info("Resolução de Imagem Tipo 6.");
                    width = 1920;
                    height = 1080;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "7")
                {
                    Logger.Info("Resolução de Imagem Tipo .");
                    width = 1366;
                    height = 768;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "8")
                {
                    Logger.Info("Resolução de Imagem Tipo 8.");
                    width = 1280;
                    height = 1024;
                }
                else if (ConfigurationManager.AppSettings.Get("RESOLUTION") == "9")
                {
                    Logger.Info("Resolução de Imagem Tipo 9.");
                    width = 1920;
                    height = 1080;
                }
                else
                {
                    width = 1024;
                    height = 768;
                }
                #endregion

                // Switches the physical display to the chosen mode only when scaling is active;
                // finally undoes this under the same condition.
                if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                {
                    DEVMODE settings = ScreenService.GetCurrentSettings();
                    settings.dmPelsWidth = Convert.ToUInt32(width);
                    settings.dmPelsHeight = Convert.ToUInt32(height);
                    ScreenService.ChangeDisplaySettings(ref settings, 0);
                }

                #region Getting form
                // The form is the base size times the resize factor, truncated by the int cast.
                // For example, 1366 wide at 0.9 gives 1229.4, which becomes 1229.
                frm.Size = new System.Drawing.Size(
                    (int)(width * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), 
                    (int)(height * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT)
                );
                #endregion

                Logger.Info("Drawing surface...");
                #region Getting drawing surface
                // SFML draws into this control through its window handle, so it is placed at the
                // origin and sized to fill the form.
                DrawingSurface ds = new DrawingSurface();
                ds.Size = frm.Size;
                frm.Controls.Add(ds);
                ds.Location = new Point(0, 0);
                #endregion

                Logger.Info("Rendering Windows...");
                #region Drawning Render Window
                // Event handlers must be attached before the loop calls DispatchEvents, which is
                // what raises them.
                RenderWindow window = new RenderWindow(ds.Handle);
                window.SetVerticalSyncEnabled(true);
                window.SetFramerateLimit(30);

                window.Closed += OnClosed;
                window.KeyPressed += OnKeyPressed;
                window.KeyReleased += OnKeyReleased;
                window.TouchEnded += OnTouchScreenPressed;
                window.MouseButtonPressed += OnMousePressed;

                // DockView receives the window at construction. It is both the keyboard target and
                // the only entry the loop draws.
                CurrentView = new DockView(window);
                views.Add("MainView", CurrentView);
                #endregion

                // These lookups are chained: the partner id feeds the dockstation lookup, and that
                // id feeds the disk lookup. The disk key is the first segment of the videos path
                // split on backslash, so "D:\videos" gives "D:".
                CopyService.CompanyID = RESTService.GetPartnerId(ELDEVEXMainConfig.CONFIG_PARCEIRA);
                CopyService.DockstationId = RESTService.GetDockstationId(ELDEVEXMainConfig.CONFIG_DOCKSTATION, CopyService.CompanyID);
                CopyService.DiskId = RESTService.GetDiskId(CopyService.DockstationId, ELDEVEXMainConfig.CONFIG_PATH_VIDEOS.Split(new char[] { '\\' }).ElementAt(0));


                frm.Show();

                // For this station type the ready flag is set at once. Otherwise docking starts
                // asynchronously, and the texts, CheckViewReady, form activation and the per-frame
                // trial check in the loop all wait on that flag.
                if (ELDEVEXMainConfig.CONFIG_STATIONTYPE.Equals("KIRISUM"))
                {
                    ProcessService.EASY_DOCKING_READY = true;
                }
                else
                {
                    ProcessService.StartMyDockingAsync();
                }

                Logger.Info("Starting Loop...");
                // rs is the ReadXMLConfig result from earlier. The form is already shown and
                // docking started, so this closes the form and throws into the outer catch, which
                // logs it before finally restores the display.
                if (!rs)
                {
                    MessageBox.Show("Disco de saída removido!", "Alerta de Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    frm.Close();
                    throw new Exception("Disco de saída removido!");
                }

                // Checked once here and again on every frame in which docking is ready.
                if (activationService.IsExpired(DateTime.Now))
                {
                    MessageBox.Show("Demo expirado. Favor entrar em contato com suporte tecnico.");
                    throw new Exception("Demo expirado. Favor entrar em contato com suporte tecnico.");
                }

                // The loop keys on the form's visibility, not on the SFML window.
                // Application.DoEvents keeps WinForms responsive and DispatchEvents raises the
                // SFML handlers below, once per iteration.
                while (frm.Visible)
                {
                    Application.DoEvents();

                    window.DispatchEvents();
                    window.Clear(SFML.Graphics.Color.Black);
                    foreach (var view in views)
                    {
                        view.Value.UpdatePositions();
                        // Hidden images are skipped. The rest are scaled for drawing only: with
                        // factor 0.8, an image at (100,50) with scale 1 is drawn at (80,40) with
                        // scale 0.8. Its saved values are then put back, so the view keeps base
                        // coordinates and the factor is never compounded across frames.
                        foreach (var image in view.Value.Images.Where(c => !c.Value.Hide))
                        {
                            SFML.System.Vector2f pos = image.Value.Position;
                            SFML.System.Vector2f scale = image.Value.Scale;

                            if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                            {
                                image.Value.Scale = new Vector2f(
                                    (float)(image.Value.Scale.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), 
                                    (float)(image.Value.Scale.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT)
                                );
                                image.Value.Position = new Vector2f(
                                    (float)(image.Value.Position.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), 
                                    (float)(image.Value.Position.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT)
                                );
                            }

                            window.Draw(image.Value);

                            if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                            {
                                image.Value.Scale = scale;
                                image.Value.Position = pos;
                            }
                        }

                        // Animations get the window and draw themselves, unaffected by the resize
                        // factor and regardless of the ready flag.
                        foreach (var anim in view.Value.Animations)
                        {
                            anim.Value.OnAnimate(window);
                        }

                        if (ProcessService.EASY_DOCKING_READY)
                        {
                            foreach (var txt in view.Value.Texts)
                            {
                                // Same temporary scale-and-restore as the images above, so text
                                // layout stays in base coordinates.
                                SFML.System.Vector2f pos = txt.Value.Position;
                                SFML.System.Vector2f scale = txt.Value.Scale;
                                if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                                {
                                    txt.Value.Scale = new Vector2f(
                                        (float)(txt.Value.Scale.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), 
                                        (float)(txt.Value.Scale.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT)
                                    );
                                    txt.Value.Position = new Vector2f(
                                        (float)(txt.Value.Position.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT),
                                         (float)(txt.Value.Position.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT)
                                    );
                                }
                                window.Draw(txt.Value);

                                if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                                {
                                    txt.Value.Scale = scale;
                                    txt.Value.Position = pos;
                                }
                            }
                            view.Value.CheckViewReady();

                            // Reactivates the form on every ready frame, which keeps it in the
                            // foreground.
                            frm.Activate();

                            if (activationService.IsExpired(DateTime.Now))
                            {
                                Logger.Info("Demo expirado. Favor entrar em contato com suporte tecnico.");
                                MessageBox.Show("Demo expirado. Favor entrar em contato com suporte tecnico.");
                                // Thrown inside the loop, so rendering stops and the outer catch
                                // and finally run.
                                throw new Exception("Demo expirado. Favor entrar em contato com suporte tecnico.");
                            }
                        }
                    }
                    // Presents the frame once after all views are drawn; with vsync and a 30 fps
                    // limit this paces the loop.
                    window.Display();
                }
            }
            catch (Exception err)
            {
                // Every start-up or loop failure ends here, so Main returns normally after logging
                // the message and inner exception.
                Logger.Error(String.Format("{0} | {1}", err.Message, err.InnerException));
            }
            finally
            {
                // Mirrors the earlier display change under the same condition, restoring the width
                // and height captured before the try.
                if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
                {
                    DEVMODE settings = ScreenService.GetCurrentSettings();
                    settings.dmPelsWidth = Convert.ToUInt32(originalResolutionWidth);
                    settings.dmPelsHeight = Convert.ToUInt32(originalResolutionHeight);
                    ScreenService.ChangeDisplaySettings(ref settings, 0);
                }
            }
        }

        private static void OnClosed(object sender, EventArgs e)
        {
            // The sender is the RenderWindow that raised the event. Closing it leaves the form
            // open, and the loop keeps running while the form is visible.
            RenderWindow window = (RenderWindow)sender;
            window.Close();
        }

        private static void OnKeyPressed(object sender, SFML.Window.KeyEventArgs e)
        {
            // Key presses and releases are routed with CurrentView so that the keyboard code acts
            // on the active view.
            KeyBoard.RunPress((RenderWindow)sender, e, CurrentView);
        }

        private static void OnKeyReleased(object sender, SFML.Window.KeyEventArgs e)
        {
            KeyBoard.RunRelease((RenderWindow)sender, e, CurrentView);
        }

        private static void OnTouchScreenPressed(object sender, SFML.Window.TouchEventArgs e)
        {
            // Touch and mouse input are only logged to the console; neither changes any view.
            ELDEVEXMain.core.gui.TouchScreen.Run((RenderWindow)sender, e);
        }

        private static void OnMousePressed(object sender, SFML.Window.MouseButtonEventArgs e)
        {
            ELDEVEXMain.core.gui.MouseButton.Run((RenderWindow)sender, e);
        }

        public static ELDEVEXView GetViewByName(String Name)
        {
            try
            {
                // The indexer throws on a missing name (or on null), and the catch turns either
                // case into a null return, so callers must check for null.
                return views[Name];
            } catch(Exception)
            {
                return null;
            }
        }
    }
}
