/*
 * Classes mapped by XmlSerializer onto the GUI layout file: a gui root holding a position list and
 * a list of views, each view holding optional images, labels and animations. Every attribute is
 * kept as a string and converted when ELDEVEXView reads it: ToInt for coordinates, Z and frame
 * numbers, ToUInt for label size and IsTrue for flags.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace UX
{
    /// <summary>
    /// One positioned entry from the position list; Key is matched against the names of animations,
    /// images and texts in ELDEVEXView.UpdatePositions.
    /// </summary>
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        /// <summary>
        /// X, Y and Z are converted with ToInt; X and Y move images and texts, and all three are
        /// written to an animation's first frame.
        /// </summary>
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }
        [XmlAttribute(AttributeName = "x")]
        public string X { get; set; }
        [XmlAttribute(AttributeName = "y")]
        public string Y { get; set; }
        [XmlAttribute(AttributeName = "z")]
        public string Z { get; set; }
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "items")]
    public class Items
    {
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
    }

    [XmlRoot(ElementName = "position")]
    public class Position
    {
        /// <summary>
        /// Read by ELDEVEXView.UpdatePositions, which walks Items.Item in document order.
        /// </summary>
        [XmlElement(ElementName = "items")]
        public Items Items { get; set; }
    }

    /// <summary>
    /// An image asset of a view; Hide is read with IsTrue and Image_name is appended to the
    /// resolution folder in ELDEVEXView.AddImage.
    /// </summary>
    [XmlRoot(ElementName = "img")]
    public class Img
    {
        /// <summary>
        /// Z orders loading in LoadStage, highest first, and a later image under an existing name
        /// is dropped.
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "hide")]
        public string Hide { get; set; }
        [XmlAttribute(AttributeName = "image_name")]
        public string Image_name { get; set; }
        [XmlAttribute(AttributeName = "x")]
        public string X { get; set; }
        [XmlAttribute(AttributeName = "y")]
        public string Y { get; set; }
        [XmlAttribute(AttributeName = "z")]
        public string Z { get; set; }
        [XmlAttribute(AttributeName = "touch")]
        public string Touch { get; set; }
    }

    [XmlRoot(ElementName = "images")]
    public class Images
    {
        [XmlElement(ElementName = "img")]
        public List<Img> Img { get; set; }
    }

    /// <summary>
    /// A Size of 0 becomes 20 in AddText, and Color is matched by exact name against five colors.
    /// </summary>
    [XmlRoot(ElementName = "label")]
    public class Label
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "content")]
        public string Content { get; set; }
        [XmlAttribute(AttributeName = "x")]
        public string X { get; set; }
        [XmlAttribute(AttributeName = "y")]
        public string Y { get; set; }
        [XmlAttribute(AttributeName = "z")]
        public string Z { get; set; }
        [XmlAttribute(AttributeName = "size")]
        public string Size { get; set; }
        [XmlAttribute(AttributeName = "color")]
        public string Color { get; set; }
    }

    [XmlRoot(ElementName = "labels")]
    public class Labels
    {
        [XmlElement(ElementName = "label")]
        public List<Label> Label { get; set; }
    }

    /// <summary>
    /// Each of the three lists may be absent, and LoadStage checks IsNotNull before reading it.
    /// </summary>
    [XmlRoot(ElementName = "assets")]
    public class Assets
    {
        [XmlElement(ElementName = "images")]
        public Images Images { get; set; }
        [XmlElement(ElementName = "labels")]
        public Labels Labels { get; set; }
        [XmlElement(ElementName = "anims")]
        public Anims Anims { get; set; }
    }

    /// <summary>
    /// Name is compared with ELDEVEXView.ViewName, and the first matching view supplies the assets.
    /// </summary>
    [XmlRoot(ElementName = "view")]
    public class View
    {
        [XmlElement(ElementName = "assets")]
        public Assets Assets { get; set; }
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Frame_begin and Frame_end are inclusive indices into files named Image_prefix, underscore
    /// and a three-digit number. Loop is applied before Autoplay starts playback, and X and Y are
    /// shared by every frame.
    /// </summary>
    [XmlRoot(ElementName = "anim")]
    public class Anim
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "autoplay")]
        public string Autoplay { get; set; }
        [XmlAttribute(AttributeName = "loop")]
        public string Loop { get; set; }
        [XmlAttribute(AttributeName = "image_prefix")]
        public string Image_prefix { get; set; }
        [XmlAttribute(AttributeName = "frame_begin")]
        public string Frame_begin { get; set; }
        [XmlAttribute(AttributeName = "frame_end")]
        public string Frame_end { get; set; }
        [XmlAttribute(AttributeName = "x")]
        public string X { get; set; }
        [XmlAttribute(AttributeName = "y")]
        public string Y { get; set; }
        [XmlAttribute(AttributeName = "z")]
        public string Z { get; set; }
    }

    [XmlRoot(ElementName = "anims")]
    public class Anims
    {
        [XmlElement(ElementName = "anim")]
        public List<Anim> Anim { get; set; }
    }

    [XmlRoot(ElementName = "views")]
    public class Views
    {
        [XmlElement(ElementName = "view")]
        public List<View> View { get; set; }
    }

    /// <summary>
    /// The whole layout file is parsed into this type, and each view loads its own instance.
    /// </summary>
    [XmlRoot(ElementName = "gui")]
    public class GuiViewModel
    {
        [XmlElement(ElementName = "position")]
        public Position Position { get; set; }
        [XmlElement(ElementName = "views")]
        public Views Views { get; set; }
    }
}
