/*
 * Base class for screens built from the GUI layout XML. Construction reads the layout file for the
 * configured resolution and creates the images, labels and animations listed under the view whose
 * name matches ViewName. Each asset goes into a name-keyed dictionary, and the Add methods ignore
 * a name already present, so the first entry under a name stays. Subclasses reach assets by those
 * names and override CheckViewReady, while UpdatePositions moves entries to coordinates from the
 * layout's position list.
 */
using SFML.Graphics;
using ELDEVEX;
using ELDEVEX.Services.Extensions;
using ELDEVEX.Setup;
using PelraTra.Entities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UX;

namespace ELDEVEXMain.views
{
    public class ELDEVEXView
    {
        public string ViewName { get; set; }
        public RenderWindow MainWindow { get; set; }
        public GuiViewModel GuiViewModel { get; set; } = new GuiViewModel();
        public bool VIEW_READY = false;

        public Dictionary<string, Animation> Animations = new Dictionary<string, Animation>();
        public Dictionary<string, ELDEVEXImage> Images = new Dictionary<string, ELDEVEXImage>();
        public Dictionary<string, Text> Texts = new Dictionary<string, Text>();
        /// <summary>
        /// Field initializers run before either constructor body, so the dictionaries and the font
        /// exist when LoadGuiXML builds the stage.
        /// </summary>
        public Font font = new Font("res/Acens.ttf");

        public ELDEVEXView(RenderWindow window, string viewName)
        {
            MainWindow = window;
            ViewName = viewName;
            LoadGuiXML();
        }

        /// <summary>
        /// ViewName stays null here, so LoadStage only matches a view element without a name
        /// attribute; firstAnim is added first and keeps its name against later duplicates.
        /// </summary>
        public ELDEVEXView(RenderWindow window, Animation firstAnim)
        {
            Animations.Add(firstAnim._name, firstAnim);
            MainWindow = window;
            LoadGuiXML();
        }

        /// <summary>
        /// Uses TryGetValue, so an unknown key leaves every text unchanged.
        /// </summary>
        public void UpdateWindowText(string key, string text)
        {
            Texts.TryGetValue(key, out var textPartner);
            if (textPartner != null)
                textPartner.DisplayedString = text;
        }

        /// <summary>
        /// One position item can move an animation, an image and a text that share its key. Images
        /// and texts move at once, but an animation only has its first frame changed, which
        /// Animation.start reads the next time it runs. FirstOrDefault on a dictionary yields a
        /// pair with a null Value when nothing matches.
        /// </summary>
        public void UpdatePositions()
        {
            foreach (var item in GuiViewModel.Position.Items.Item)
            {
                var animation = Animations.Where(x => x.Key == item.Key).FirstOrDefault().Value;
                if (animation != null)
                {
                    var frame = animation.frames.FirstOrDefault();
                    if (frame != null)
                    {
                        frame.x = item.X.ToInt();
                        frame.y = item.Y.ToInt();
                        frame.z = item.Z.ToInt();
                    }
                }

                var image = Images.Where(x => x.Key == item.Key).FirstOrDefault().Value;
                if (image != null)
                    image.Position = new SFML.System.Vector2f(item.X.ToInt(), item.Y.ToInt());

                var text = Texts.Where(x => x.Key == item.Key).FirstOrDefault().Value;
                if (text != null)
                    text.Position = new SFML.System.Vector2f(item.X.ToInt(), item.Y.ToInt());
            }
        }

        /// <summary>
        /// The layout path, chosen by SetupService from the resolution, is resolved against the
        /// process's current directory, and the parsed model replaces the default one before
        /// LoadStage reads it.
        /// </summary>
        public void LoadGuiXML()
        {
            var dir = Directory.GetCurrentDirectory();
            var setupService = new SetupService();
            string xmlText = File.ReadAllText(Path.Combine(dir, setupService.GetGuiXML(ELDEVEXMainConfig.CONFIG_RESOLUTION)));
            GuiViewModel = xmlText.Deserialize<GuiViewModel>("gui");
            LoadStage();
        }

        /// <summary>
        /// Assets are added from highest Z down, so when two entries share a name the one with the
        /// higher Z is kept. Looping is set before Play, and only autoplayed animations have a
        /// sprite until started.
        /// </summary>
        public void LoadStage()
        {
            var view = GuiViewModel.Views.View.Where(x => x.Name == ViewName).FirstOrDefault();
            if (view != null)
            {
                if (view.Assets.Images.IsNotNull())
                {
                    foreach (var item in view.Assets.Images.Img.OrderByDescending(o => o.Z.ToInt()))
                    {
                        AddImage(item.Name, item.Image_name, item.X.ToInt(), item.Y.ToInt(), item.Hide.IsTrue());
                    }
                }

                if (view.Assets.Labels.IsNotNull())
                {
                    foreach (var item in view.Assets.Labels.Label.OrderByDescending(o => o.Z.ToInt()))
                    {
                        AddText(item.Name, item.Content, item.X.ToInt(), item.Y.ToInt(), item.Size.ToUInt(), item.Color);
                    }
                }

                if (view.Assets.Anims.IsNotNull())
                {
                    foreach (var anim in view.Assets.Anims.Anim.OrderByDescending(o => o.Z.ToInt()))
                    {
                        var animation = new Animation(anim.Name);
                        animation.AddImageByRange(anim.Image_prefix, anim.Frame_begin.ToInt(), anim.Frame_end.ToInt(), anim.X.ToInt(), anim.Y.ToInt());
                        if (anim.Loop.IsTrue()) animation.DoLooping();
                        if (anim.Autoplay.IsTrue()) animation.Play();
                        AddAnimation(animation);
                    }
                }
            }
        }

        public void AddAnimation(Animation anim)
        {
            if (!Animations.Any(c => c.Key.Equals(anim._name)))
            {
                Animations.Add(anim._name, anim);
            }
        }

        /// <summary>
        /// The texture is loaded before the duplicate check, so a repeated name still reads the
        /// file and the new texture is not kept. An unknown resolution falls back to res/1024/,
        /// unlike Animation.AddImageByRange.
        /// </summary>
        public void AddImage(string imageName, string image, int x, int y, bool hide)
        {
            var SLOT_BASE_SIZE = "";
            switch (ELDEVEXMainConfig.CONFIG_RESOLUTION)
            {
                case (int)Resolutions._800: SLOT_BASE_SIZE = "res/800/"; break;
                case (int)Resolutions._1024: SLOT_BASE_SIZE = "res/1024/"; break;
                case (int)Resolutions._1280: SLOT_BASE_SIZE = "res/1280/"; break;
                case (int)Resolutions._1366: SLOT_BASE_SIZE = "res/1366/"; break;
                case (int)Resolutions._1920: SLOT_BASE_SIZE = "res/1920/"; break;
                case (int)Resolutions._1920_16: SLOT_BASE_SIZE = "res/1920-16/"; break;
                case (int)Resolutions._1366_16: SLOT_BASE_SIZE = "res/1366-16/"; break;
                case (int)Resolutions._1280_16: SLOT_BASE_SIZE = "res/1280-16/"; break;
                case (int)Resolutions._1920_32: SLOT_BASE_SIZE = "res/1920-32/"; break;
                default: SLOT_BASE_SIZE = "res/1024/"; break;
            }
            var texture = new Texture(SLOT_BASE_SIZE + image);
            if (!Images.Any(c => c.Key.Equals(imageName)))
                Images.Add(imageName, new ELDEVEXImage(texture) { Position = new SFML.System.Vector2f(x, y), Hide = hide });
        }

        /// <summary>
        /// A size of 0 becomes 20. Color names are matched exactly, case included, against five
        /// values; an empty color means white, and any other name leaves the Text's default color.
        /// </summary>
        public void AddText(string textName, string text, int x, int y, uint size, string color = "")
        {
            if (size == 0)
                size = 20;

            var newText = new Text(text, font, size);
            newText.Position = new SFML.System.Vector2f(x, y);

            if (!string.IsNullOrEmpty(color))
            {
                if (color.Equals("Yellow"))
                    newText.Color = SFML.Graphics.Color.Yellow;
                else if (color.Equals("Red"))
                    newText.Color = SFML.Graphics.Color.Red;
                else if (color.Equals("Blue"))
                    newText.Color = SFML.Graphics.Color.Blue;
                else if (color.Equals("Green"))
                    newText.Color = SFML.Graphics.Color.Green;
                else if (color.Equals("Cyan"))
                    newText.Color = SFML.Graphics.Color.Cyan;
            }
            else
                newText.Color = SFML.Graphics.Color.White;

            if (!Texts.Any(c => c.Key.Equals(textName)))
                Texts.Add(textName, newText);
        }

        /// <summary>
        /// Empty hook that views such as DockView override.
        /// </summary>
        public virtual void CheckViewReady()
        {
        }
    }
}
