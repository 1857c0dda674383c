/*
 * Plays a sequence of frames loaded from numbered PNG files on one SFML sprite, drawing it once
 * per OnAnimate call. AddImageByRange fills the frame list from the resolution folder. start
 * builds the sprite from the first frame's file and position, and each later OnAnimate uploads the
 * current frame's image into that sprite's texture before drawing it. Frames advance by FrameInc
 * per call rather than by elapsed time, so the frame rate follows how often the caller draws. In
 * status mode, set by showStatus, a percentage picks the frame and OnAnimate only redraws it.
 */
using SFML.Graphics;
using SFML.System;
using PelraTra.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDEVEX
{
    public class Animation
    {
        /// <summary>
        /// Used as the dictionary key by ELDEVEXView.AddAnimation and passed back through OnFinish.
        /// </summary>
        public string _name { get; set; }
        public delegate void Del(string message);
        /// <summary>
        /// Invoked with _name when an animation that neither loops nor holds its last frame reaches
        /// that frame.
        /// </summary>
        public Del OnFinish;
        public bool isPlaying { get; set; }
        public Sprite sprite { get; set; }
        /// <summary>
        /// Holding the last frame starts on and looping off; set_loop and set_lastframe turn the
        /// other flag off when turning one on.
        /// </summary>
        public bool StopLastFrame { get; set; }
        public bool isLooping { get; set; }
        public bool isStatusAnim { get; set; }
        public int CurrentFrame { get; set; }
        public int FrameInc { get; set; }
        public long OldTime { get; set; }
        public List<Frame> frames = new List<Frame>();

        public Animation(string name)
        {
            _name = name;
            isPlaying = false;
            isLooping = false;
            StopLastFrame = true;
            isStatusAnim = false;
            CurrentFrame = 0;
            FrameInc = 1;
            OldTime = 0;
        }

        /// <summary>
        /// Creates a fresh sprite and texture from the first frame's file at that frame's x and y,
        /// so position changes made to frames[0] take effect here. When the animation is holding on
        /// its last frame, the index is rewound to 0 so a replay starts over; otherwise playback
        /// resumes from CurrentFrame.
        /// </summary>
        public void start()
        {
            if (frames.Count > 0)
            {
                var currentFrame = frames.ElementAt(0);
                sprite = new Sprite(new Texture(currentFrame.filepath));
                sprite.Position = new Vector2f(currentFrame.x, currentFrame.y);
                if (StopLastFrame && CurrentFrame == frames.Count - 1)
                    Reset();
                isPlaying = true;
            }
            else
            {
                Console.WriteLine("Error: No frames to play!");
            }
        }

        public void stop()
        {
            isPlaying = false;
            CurrentFrame = 0;
        }

        /// <summary>
        /// Turning looping on also turns off holding the last frame; turning it off leaves
        /// StopLastFrame untouched.
        /// </summary>
        public void set_loop(bool enable)
        {
            isLooping = enable;
            if (enable)
                StopLastFrame = !enable;
        }

        public void set_lastframe(bool enable)
        {
            StopLastFrame = enable;
            if (enable)
                isLooping = !enable;
        }

        /// <summary>
        /// Maps a percentage onto a frame index by truncation over the last index. With 28 frames,
        /// 50 gives 0.5 * 27 = 13.5, shown as frame 13, while 100 or more gives frame 27. Because
        /// start runs first, the sprite and texture are recreated on every call.
        /// </summary>
        public void showStatus(int percent)
        {
            start();
            if (percent > 100)
                percent = 100;
            var frameIdx = percent / 100d * (frames.Count - 1d);
            var currentFrame = frames.ElementAt((int)frameIdx);
            sprite.Texture.Update(currentFrame.image);
            isStatusAnim = true;
            SetCurrentFrame((int)frameIdx);
        }

        /// <summary>
        /// Adds one frame per index from begin to end inclusive, each file named prefix, underscore
        /// and a three-digit index. For example, "turin_status" with 0 and 27 loads
        /// turin_status_000.png through turin_status_027.png, which is 28 frames sharing x and y.
        /// An unknown resolution falls back to the bare res/ folder.
        /// </summary>
        public void AddImageByRange(string name, int begin, int end, int x = 0, int y = 0)
        {
            var SLOT_BASE_SIZE = "res/";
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
                default: SLOT_BASE_SIZE = "res/"; break;
            }

            for (int i = begin; i <= end; i++)
            {
                string filename = name + "_" + i.ToString("000") + ".png";
                Frame t_frame = new Frame()
                {
                    x = x,
                    y = y,
                    idx = i,
                    filename = filename,
                    filepath = SLOT_BASE_SIZE + filename
                };

                Image finalImage = new Image(t_frame.filepath);
                if (finalImage != null)
                {
                    t_frame.image = finalImage;
                    frames.Add(t_frame);
                }
            }
        }

        public void OnAnimate(RenderWindow window)
        {
            if (!isPlaying)
                return;

            if (isStatusAnim) // Define o frame referente ao status
            {
                var frame = frames.ElementAt(CurrentFrame);
                sprite.Texture.Update(frame.image);
            }
            else // Status de animação do frame
            {
                // frameCount is the last valid index. Holding the last frame pins the index there;
                // otherwise it advances and wraps past the end to 0, so a looping 28-frame
                // animation goes 26, 27, 0.
                int frameCount = frames.Count - 1;
                if (CurrentFrame >= frameCount && StopLastFrame)
                    CurrentFrame = frameCount;
                else
                    CurrentFrame += FrameInc;
                if (CurrentFrame >= frames.Count)
                    CurrentFrame = 0;

                if (CurrentFrame < frames.Count)
                {
                    // With neither looping nor holding, reaching the last index stops playback and
                    // fires OnFinish; this call still draws the sprite with the image it already
                    // had.
                    if (CurrentFrame == frameCount && !isLooping && !StopLastFrame)
                    {
                        isPlaying = false;
                        OnFinish(_name);
                    }
                    else
                    {
                        var frame = frames.ElementAt(CurrentFrame);
                        sprite.Texture.Update(frame.image);
                    }
                }
            }

            // The configured resize factor is applied only for the draw and then undone, so stored
            // scale and position never compound; with a factor of 0.5, a sprite at (730, 100) is
            // drawn at (365, 50).
            var actualScale = sprite.Scale;
            var actualPosition = sprite.Position;

            if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
            {
                sprite.Scale = new Vector2f((float)(sprite.Scale.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), (float)(sprite.Scale.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT));
                sprite.Position = new Vector2f((float)(sprite.Position.X * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT), (float)(sprite.Position.Y * ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT));
            }

            window.Draw(sprite);

            if (ELDEVEXMainConfig.CONFIG_RESIZE_PERCENT != 1)
            {
                sprite.Scale = actualScale;
                sprite.Position = actualPosition;
            }
        }

        public void SetCurrentFrame(int Frame)
        {
            CurrentFrame = Frame;
        }

        public void Reset()
        {
            isPlaying = true;
            CurrentFrame = 0;
            OldTime = 0;
        }

        public void Play() => start();
        public void DoLooping() => set_loop(true);
    }

    /// <summary>
    /// One loaded image with its source file and placement; only the first frame's x and y position
    /// the sprite, and ELDEVEXView.UpdatePositions writes x, y and z on that first frame.
    /// </summary>
    public class Frame
    {
        public int idx { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int z { get; set; }
        public int h { get; set; }
        public int w { get; set; }
        public string filename { get; set; }
        public string filepath { get; set; }
        public Image image { get; set; }
    }
}
