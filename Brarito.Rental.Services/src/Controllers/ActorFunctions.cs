/*
 * Static helpers that build, find, change and remove actors in the rendering scene named
 * "Default", taking loosely typed arguments that are Lua tables, strings or boxed numbers.
 * CreateActor fetches the resource bundle, rendering and view services from the ServiceLocator,
 * creates an actor from the scene, offsets its position by the topmost view frame's window, and
 * applies only the optional arguments that have the expected type. A font or bitmap that cannot be
 * found does not stop creation; the actor is instead marked with the Error render flag and an
 * ErrorText message. The other methods look actors up by name and do nothing, or return null, when
 * the scene or actor is absent.
 */
using Brarito.Core;
using Brarito.Lua;
using Brarito.KioskEngine.ComponentModel;
using System;
using System.Drawing;
using Brarito.KioskEngine.Environment;

namespace Brarito.Rental.Services.Controllers
{
    public class ActorFunctions
    {
        /// <summary>
        /// Returns the new actor after adding it to the scene, or null when the name is empty or
        /// there is no "Default" scene; x and y are relative to the current view window.
        /// </summary>
        public static IActor CreateActor(string actorName, bool addToFront, int x, int y, int width, int height, string text, string font, string image, object backgroundColor, object foregroundColor, object textRegion, object textTranslationPoint, object textRotationAngle, object hotSpot, string renderOptions, string hitOptions)
        {
            // Checked before any service lookup or actor creation, so an empty name leaves the
            // scene untouched.
            if (string.IsNullOrEmpty(actorName))
                return null;

            IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            IScene scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

            // Returning here happens before scene.CreateActor, so no half-built actor is left
            // behind.
            if (scene == null)
                return null;

            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            IActor actor = scene.CreateActor();
            actor.Name = actorName;
            // With a view frame whose window is at (100, 50), x = 10 and y = 20 place the actor at
            // (110, 70); with no frame or no window the coordinates are used unchanged.
            if (viewService.PeekViewFrame()?.ViewFrame is IViewFrame viewFrame)
            {
                if (viewFrame.ViewWindow.HasValue)
                {
                    actor.X = x + viewFrame.ViewWindow.Value.X;
                    actor.Y = y + viewFrame.ViewWindow.Value.Y;
                }
                else
                {
                    actor.X = x;
                    actor.Y = y;
                }
            }
            else
            {
                actor.X = x;
                actor.Y = y;
            }
            actor.Text = text;
            if (textRotationAngle != null)
            {
                // Convert.ToSingle accepts any IConvertible number, such as the double a Lua
                // number arrives as, and throws for values it cannot convert.
                float result = Convert.ToSingle(textRotationAngle);
                actor.TextRotationAngle = result;
            }
            // Each table argument is converted and then disposed here; a value of any other type
            // is ignored and the actor keeps its default.
            if (textTranslationPoint is LuaTable translationPointTable)
            {
                actor.TextTranslationPoint = new Point?(translationPointTable.ToPoint());
                translationPointTable.Dispose();
            }
            // A null result, for an unrecognised value, leaves the actor's existing color in
            // place.
            Color? backColor = GetColorFromValue(backgroundColor);
            if (backColor.HasValue)
                actor.BackgroundColor = backColor.Value;
            Color? foreColor = GetColorFromValue(foregroundColor);
            if (foreColor.HasValue)
                actor.ForegroundColor = foreColor.Value;
            if (textRegion is LuaTable textRegionTable)
            {
                actor.TextRegion = new Rectangle?(textRegionTable.ToRectangle());
                textRegionTable.Dispose();
            }
            if (hotSpot is LuaTable hotSpotTable)
            {
                actor.HotSpot = new Rectangle?(hotSpotTable.ToRectangle());
                hotSpotTable.Dispose();
            }
            // The parsed flags are assigned before the font and image checks, which OR the Error
            // flag onto them; assigning them afterwards would wipe out that flag.
            if (!string.IsNullOrEmpty(renderOptions))
                actor.OptionFlags = (RenderOptionFlags)ConversionHelper.ChangeType(renderOptions, typeof(RenderOptionFlags));
            if (!string.IsNullOrEmpty(hitOptions))
                actor.HitFlags = (HitTestFlags)ConversionHelper.ChangeType(hitOptions, typeof(HitTestFlags));
            if (!string.IsNullOrEmpty(font))
            {
                actor.Font = resourceBundleService.GetFont(font, out bool found);
                if (!found)
                {
                    actor.OptionFlags |= RenderOptionFlags.Error;
                    actor.ErrorText = string.Format("Font resource '{0}' not found.", font);
                }
            }
            if (!string.IsNullOrEmpty(image))
            {
                // A value such as "cache:logo" looks up "logo" in the bitmap cache service; any
                // other value is loaded as a bitmap resource from the bundles.
                if (image.StartsWith("cache:"))
                {
                    var cachedBitmap = image.Substring("cache:".Length);
                    var cache = ServiceLocator.Instance.GetService<IBitmapCacheService>();
                    if (cache == null)
                    {
                        actor.OptionFlags |= RenderOptionFlags.Error;
                        actor.ErrorText =
                            "IBitmapCacheService not available from ServiceLocator.";
                    }
                    else
                    {
                        var bitmap = cache.GetImage(cachedBitmap);
                        if (bitmap == null)
                        {
                            actor.OptionFlags |= RenderOptionFlags.Error;
                            actor.ErrorText =
                                string.Format("Bitmap '{0}' not in cache.", cachedBitmap);
                        }
                        else
                        {
                            actor.Image = bitmap;
                        }
                    }
                }
                else
                {
                    var bitmap = resourceBundleService.GetBitmap(image);
                    if (bitmap == null)
                    {
                        actor.OptionFlags |= RenderOptionFlags.Error;
                        actor.ErrorText = string.Format("Bitmap resource '{0}' not found.", image);
                    }
                    else
                    {
                        actor.Image = bitmap;
                    }
                }
            }
        
            actor.Width = width;
            actor.Height = height;
            // addToFront puts the actor at the start of the scene's list, otherwise at the end.
            if (addToFront)
                scene.AddFirst(actor);
            else
                scene.AddLast(actor);
            return actor;
        }

        public static void RemoveActor(string actorName)
        {
            // Removing an actor that is an IDisposable also disposes it, so the returned reference
            // must not be used afterwards.
            var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
            if (scene == null)
                return;
            (scene.Remove(actorName) as IDisposable)?.Dispose();
        }

        public static IActor GetActor(string name)
        {
            var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
            if (scene != null)
                return scene.GetActor(name);
            return null;
        }

        public static IActor GetActorByNameAndTag(string name, string tag)
        {
            var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
            if (scene != null)
                return scene.GetActorByNameAndTag(name, tag);
            return null;
        }

        public static void SetActorTag(string actorName, object tag)
        {
            // Each setter below is a no-op when no actor with that name exists in the scene.
            var actor = GetActor(actorName);
            if (actor == null)
                return;
            actor.Tag = tag;
        }

        public static void SetActorOpacity(string actorName, float opacity)
        {
            var actor = GetActor(actorName);
            if (actor == null)
                return;
            actor.Opacity = opacity;
        }
       
        public static void SetActorTextAlignY(string actorName, string alignment)
        {
            var actor = GetActor(actorName);
            if (actor == null)
                return;
            // The alignment text is parsed case-insensitively, with Near supplied as the default
            // value.
            actor.VerticalAlignment = Enum<StringAlignment>.ParseIgnoringCase(alignment, StringAlignment.Near);
        }

        /// <summary>
        /// A Lua table is converted with ToColor and a string with Color.FromName; anything else,
        /// or a table that yields no color, gives null so the caller leaves the actor's color
        /// unchanged.
        /// </summary>
        private static Color? GetColorFromValue(object value)
        {
            if (value is LuaTable luaTable)
            {
                Color? colorValue = luaTable.ToColor();
                if (colorValue.HasValue)
                    return new Color?(colorValue.Value);
                luaTable.Dispose();
            }
            else if (value is string name)
                return new Color?(Color.FromName(name));
            return new Color?();
        }
    }
}
