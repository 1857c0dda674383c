// Stand-in for SFML.Net's SFML.Graphics namespace (the SFML binding is not served here): the window,
// textures, sprites, texts and shapes the program uses, each call handed on to Debian's CSFML 2.5
// (csfml-graphics). A constructor whose CSFML create function returns NULL throws.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SFML.System;
using SFML.Window;

namespace SFML.Graphics
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
            A = 255;
        }

        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Red = new Color(255, 0, 0);
        public static readonly Color Green = new Color(0, 255, 0);
        public static readonly Color Blue = new Color(0, 0, 255);
        public static readonly Color Yellow = new Color(255, 255, 0);
        public static readonly Color Cyan = new Color(0, 255, 255);
    }

    internal static class Native
    {
        /// <summary>
        /// A create call that returns NULL throws ArgumentException here; SFML.Net throws its
        /// LoadingFailedException when a file fails to load.
        /// </summary>
        public static IntPtr Check(IntPtr handle, string what)
        {
            if (handle == IntPtr.Zero)
                throw new ArgumentException("Failed to create " + what);
            return handle;
        }
    }

    /// <summary>
    /// None of these wrappers frees its CSFML object; SFML.Net's classes destroy theirs on Dispose
    /// or finalization.
    /// </summary>
    public class Image
    {
        internal readonly IntPtr Handle;

        public Image(string filename)
        {
            Handle = Native.Check(sfImage_createFromFile(filename), "image from " + filename);
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfImage_createFromFile(string filename);
    }

    public class Texture
    {
        internal readonly IntPtr Handle;

        public Texture(string filename)
        {
            Handle = Native.Check(sfTexture_createFromFile(filename, IntPtr.Zero), "texture from " + filename);
        }

        /// <summary>Copies the image into the texture's top left corner.</summary>
        public void Update(Image image) => sfTexture_updateFromImage(Handle, image.Handle, 0, 0);

        [DllImport("csfml-graphics")] private static extern IntPtr sfTexture_createFromFile(string filename, IntPtr area);
        [DllImport("csfml-graphics")] private static extern void sfTexture_updateFromImage(IntPtr texture, IntPtr image, uint x, uint y);
    }

    public class Font
    {
        internal readonly IntPtr Handle;

        public Font(string filename)
        {
            Handle = Native.Check(sfFont_createFromFile(filename), "font from " + filename);
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfFont_createFromFile(string filename);
    }

    public class Sprite
    {
        internal readonly IntPtr Handle;
        private Texture texture;

        public Sprite(Texture texture)
        {
            Handle = Native.Check(sfSprite_create(), "sprite");
            Texture = texture;
        }

        public Texture Texture
        {
            get => texture;
            // Setting null throws here, where SFML.Net's setter hands a null texture on to CSFML.
            set
            {
                texture = value;
                sfSprite_setTexture(Handle, value.Handle, true);
            }
        }

        public Vector2f Position
        {
            get => sfSprite_getPosition(Handle);
            set => sfSprite_setPosition(Handle, value);
        }

        public Vector2f Scale
        {
            get => sfSprite_getScale(Handle);
            set => sfSprite_setScale(Handle, value);
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfSprite_create();
        [DllImport("csfml-graphics")] private static extern void sfSprite_setTexture(IntPtr sprite, IntPtr texture, bool resetRect);
        [DllImport("csfml-graphics")] private static extern Vector2f sfSprite_getPosition(IntPtr sprite);
        [DllImport("csfml-graphics")] private static extern void sfSprite_setPosition(IntPtr sprite, Vector2f position);
        [DllImport("csfml-graphics")] private static extern Vector2f sfSprite_getScale(IntPtr sprite);
        [DllImport("csfml-graphics")] private static extern void sfSprite_setScale(IntPtr sprite, Vector2f scale);
    }

    public class Text
    {
        internal readonly IntPtr Handle;
        private string displayedString;
        private Color color;

        public Text(string str, Font font, uint characterSize)
        {
            Handle = Native.Check(sfText_create(), "text");
            sfText_setFont(Handle, font.Handle);
            sfText_setCharacterSize(Handle, characterSize);
            DisplayedString = str;
            Color = Color.White;
        }

        /// <summary>Handed on as UTF-32, so accents and line breaks show as written.</summary>
        public string DisplayedString
        {
            get => displayedString;
            set
            {
                displayedString = value;
                var utf32 = Enumerable.Range(0, value.Length).Where(i => !char.IsLowSurrogate(value, i))
                    .Select(i => (uint)char.ConvertToUtf32(value, i)).Concat(new uint[] { 0 }).ToArray();
                sfText_setUnicodeString(Handle, utf32);
            }
        }

        public Color Color
        {
            get => color;
            set
            {
                color = value;
                sfText_setFillColor(Handle, value);
            }
        }

        public Vector2f Position
        {
            get => sfText_getPosition(Handle);
            set => sfText_setPosition(Handle, value);
        }

        public Vector2f Scale
        {
            get => sfText_getScale(Handle);
            set => sfText_setScale(Handle, value);
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfText_create();
        [DllImport("csfml-graphics")] private static extern void sfText_setFont(IntPtr text, IntPtr font);
        [DllImport("csfml-graphics")] private static extern void sfText_setCharacterSize(IntPtr text, uint size);
        [DllImport("csfml-graphics")] private static extern void sfText_setUnicodeString(IntPtr text, uint[] str);
        [DllImport("csfml-graphics")] private static extern void sfText_setFillColor(IntPtr text, Color color);
        [DllImport("csfml-graphics")] private static extern Vector2f sfText_getPosition(IntPtr text);
        [DllImport("csfml-graphics")] private static extern void sfText_setPosition(IntPtr text, Vector2f position);
        [DllImport("csfml-graphics")] private static extern Vector2f sfText_getScale(IntPtr text);
        [DllImport("csfml-graphics")] private static extern void sfText_setScale(IntPtr text, Vector2f scale);
    }

    public class CircleShape
    {
        internal readonly IntPtr Handle;

        public CircleShape(float radius)
        {
            Handle = Native.Check(sfCircleShape_create(), "circle shape");
            sfCircleShape_setRadius(Handle, radius);
        }

        public Vector2f Position
        {
            get => sfCircleShape_getPosition(Handle);
            set => sfCircleShape_setPosition(Handle, value);
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfCircleShape_create();
        [DllImport("csfml-graphics")] private static extern void sfCircleShape_setRadius(IntPtr shape, float radius);
        [DllImport("csfml-graphics")] private static extern Vector2f sfCircleShape_getPosition(IntPtr shape);
        [DllImport("csfml-graphics")] private static extern void sfCircleShape_setPosition(IntPtr shape, Vector2f position);
    }

    public class RenderWindow
    {
        private readonly IntPtr handle;

        /// <summary>Renders into an existing native window, such as a control's handle.</summary>
        public RenderWindow(IntPtr windowHandle)
        {
            handle = Native.Check(sfRenderWindow_createFromHandle(windowHandle, IntPtr.Zero), "render window");
        }

        public event EventHandler Closed;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<KeyEventArgs> KeyReleased;
        public event EventHandler<TouchEventArgs> TouchEnded;
        public event EventHandler<MouseButtonEventArgs> MouseButtonPressed;

        public void SetVerticalSyncEnabled(bool enabled) => sfRenderWindow_setVerticalSyncEnabled(handle, enabled);
        public void SetFramerateLimit(uint limit) => sfRenderWindow_setFramerateLimit(handle, limit);
        public void Clear(Color color) => sfRenderWindow_clear(handle, color);
        public void Draw(Sprite sprite) => sfRenderWindow_drawSprite(handle, sprite.Handle, IntPtr.Zero);
        public void Draw(Text text) => sfRenderWindow_drawText(handle, text.Handle, IntPtr.Zero);
        public void Display() => sfRenderWindow_display(handle);
        public void Close() => sfRenderWindow_close(handle);

        /// <summary>Raises the events for every pending window event.</summary>
        public void DispatchEvents()
        {
            var e = new Event();
            // Only closing, key presses and releases, mouse button presses and touch ends raise an
            // event here; every other polled event is dropped, while SFML.Net raises an event for
            // each type.
            while (sfRenderWindow_pollEvent(handle, ref e))
            {
                switch (e.Type)
                {
                    case Closed_: Closed?.Invoke(this, EventArgs.Empty); break;
                    case KeyPressed_: KeyPressed?.Invoke(this, KeyArgs(e)); break;
                    case KeyReleased_: KeyReleased?.Invoke(this, KeyArgs(e)); break;
                    // Only the position is filled; SFML.Net's arguments also carry the button.
                    case MouseButtonPressed_: MouseButtonPressed?.Invoke(this, new MouseButtonEventArgs { X = e.Data2, Y = e.Data3 }); break;
                    case TouchEnded_: TouchEnded?.Invoke(this, new TouchEventArgs { X = e.Data2, Y = e.Data3 }); break;
                }
            }
        }

        /// <summary>
        /// Any key outside A to Z comes out as Unknown here, where SFML.Net reports every key's own
        /// code.
        /// </summary>
        private static KeyEventArgs KeyArgs(Event e) =>
            new KeyEventArgs { Code = e.Data1 >= 0 && e.Data1 <= (int)Keyboard.Key.Z ? (Keyboard.Key)e.Data1 : Keyboard.Key.Unknown };

        // sfEventType values used here.
        private const int Closed_ = 0, KeyPressed_ = 5, KeyReleased_ = 6, MouseButtonPressed_ = 9, TouchEnded_ = 21;

        /// <summary>
        /// CSFML's sfEvent union: the type, then the key code, or the mouse button or finger followed
        /// by x and y.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 64)]
        private struct Event
        {
            [FieldOffset(0)] public int Type;
            [FieldOffset(4)] public int Data1;
            [FieldOffset(8)] public int Data2;
            [FieldOffset(12)] public int Data3;
        }

        [DllImport("csfml-graphics")] private static extern IntPtr sfRenderWindow_createFromHandle(IntPtr handle, IntPtr settings);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_setVerticalSyncEnabled(IntPtr window, bool enabled);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_setFramerateLimit(IntPtr window, uint limit);
        [DllImport("csfml-graphics")] private static extern bool sfRenderWindow_pollEvent(IntPtr window, ref Event e);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_clear(IntPtr window, Color color);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_drawSprite(IntPtr window, IntPtr sprite, IntPtr states);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_drawText(IntPtr window, IntPtr text, IntPtr states);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_display(IntPtr window);
        [DllImport("csfml-graphics")] private static extern void sfRenderWindow_close(IntPtr window);
    }
}
