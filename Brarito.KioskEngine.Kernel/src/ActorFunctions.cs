using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using System.Drawing;

namespace Brarito.KioskEngine.Kernel
{
	/// <summary>
	/// Contains functions for Actor manipulation.
	/// </summary>
	public static class ActorFunctions
	{
		/// <summary>
		/// Creates an actor.
		/// </summary>
		/// <param name="actorName">The name of the Actor.</param>
		/// <param name="addToFront">A flag indicating that the actor will be added to the front of the scene instead of the end.</param>
		/// <param name="x">The X location of the actor.</param>
		/// <param name="y">The Y location of the actor.</param>
		/// <param name="width">The actor width.</param>
		/// <param name="height">The actor height.</param>
		/// <param name="text">The literal text of the actor.</param>
		/// <param name="font">The literal font of the actor.</param>
		/// <param name="image">The literal image resource of the actor.</param>
		/// <param name="backgroundColor">The background color of the actor.  A color table or a color name.</param>
		/// <param name="foregroundColor">The literal foreground color of the actor.</param>
		/// <param name="textRegion">The literal text boundary of the actor.</param>
		/// <param name="textTranslationPoint">The literal text translation point of the actor.  Moves the text from its current center point.</param>
		/// <param name="textRotationAngle">The literal angle in which to rotate the text.</param>
		/// <param name="hotSpot">The literal region where clicks can occur.  Actors support clicking.</param>
		/// <param name="renderOptions">The literal rendering options of the actor.</param>
		/// <param name="hitOptions">The literal hit options of the actor.</param>
		[KernelFunction(Name = "kernel.createactor")]
		public static void CreateActor(string actorName, bool addToFront, int x, int y, int width, int height, string text, string font, string image, object backgroundColor, object foregroundColor, object textRegion, object textTranslationPoint, object textRotationAngle, object hotSpot, string renderOptions, string hitOptions)
		{
			// Empty names are rejected because every other function finds the actor by name;
			// duplicate names are not checked here.
			if (string.IsNullOrEmpty(actorName))
			{
				return;
			}

			var resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

			if (scene == null)
			{
				return;
			}

			// Create.
			var viewService = ServiceLocator.Instance.GetService<IViewService>();
			// The actor is built before the scene is told about it, and it is only added at the
			// end, so an exception from a conversion below leaves it out of the scene.
			var actor = scene.CreateActor();

			actor.Name = actorName;
			var viewFrame = viewService.PeekViewFrame()?.ViewFrame as IViewFrame;

			// Script coordinates are relative to the top view frame's window; for example, x = 10
			// with a window at X = 100 stores 110. Getters return the stored absolute value, so a
			// get followed by a set shifts the actor by the window offset again.
			if (viewFrame != null && viewFrame.ViewWindow.HasValue)
			{
				actor.X = x + viewFrame.ViewWindow.Value.X;
				actor.Y = y + viewFrame.ViewWindow.Value.Y;
			}
			else
			{
				actor.X = x;
				actor.Y = y;
			}

			actor.Text = text;

			if (textRotationAngle != null)
			{
				// Convert.ToSingle accepts Lua numbers and numeric strings; a non-numeric string
				// throws before the actor is added.
				var angle = Convert.ToSingle(textRotationAngle);
				actor.TextRotationAngle = angle;
			}

			if (textTranslationPoint is LuaTable pointTable)
			{
				actor.TextTranslationPoint = pointTable.ToPoint();
				// Tables passed in are disposed after conversion, so the Lua side must not reuse
				// them after this call.
				pointTable.Dispose();
			}

			var backColor = GetColorFromValue(backgroundColor);

			if (backColor.HasValue)
			{
				actor.BackgroundColor = backColor.Value;
			}

			var foreColor = GetColorFromValue(foregroundColor);

			if (foreColor.HasValue)
			{
				actor.ForegroundColor = foreColor.Value;
			}

			if (textRegion is LuaTable textRegionTable)
			{
				actor.TextRegion = textRegionTable.ToRectangle();
				textRegionTable.Dispose();
			}

			if (hotSpot is LuaTable hotSpotTable)
			{
				actor.HotSpot = hotSpotTable.ToRectangle();
				hotSpotTable.Dispose();
			}

			// OptionFlags is assigned outright here, so this must run before the font and image
			// checks that add ResourceError.
			if (!string.IsNullOrEmpty(renderOptions))
			{
				actor.OptionFlags = (RenderOptionFlags)ConversionHelper.ChangeType(renderOptions, typeof(RenderOptionFlags));
			}

			if (!string.IsNullOrEmpty(hitOptions))
			{
				actor.HitFlags = (HitTestFlags)ConversionHelper.ChangeType(hitOptions, typeof(HitTestFlags));
			}
			if (!string.IsNullOrEmpty(font))
			{
				bool found;
				// GetFont's result is assigned even when not found, so the actor carries whatever
				// fallback the service returns, along with the error flag.
				actor.Font = resourceBundleService.GetFont(font, out found);

				// If not found, flag the actor as invalid.
				if (!found)
				{
					// Set after the render options so the error bit is OR-ed into the final flags;
					// assigning OptionFlags later would erase it.
					actor.OptionFlags |= RenderOptionFlags.ResourceError;
					actor.ErrorText = $"Font resource '{font}' not found.";
				}
			}
			if (!string.IsNullOrEmpty(image))
			{
				if (image.StartsWith("cache:"))
				{
					// Substring(6) strips the six-character "cache:" prefix; "cache:" alone looks
					// up an empty name.
					var cacheName = image.Substring(6);
					var cache = ServiceLocator.Instance.GetService<IBitmapCacheService>();

					if (cache == null)
					{
						actor.OptionFlags |= RenderOptionFlags.ResourceError;
						actor.ErrorText = "IBitmapCacheService not available from ServiceLocator.";
					}
					else
					{
						var cacheImgResource = cache.GetImage(cacheName);
						if (cacheImgResource == null)
						{
							actor.OptionFlags |= RenderOptionFlags.ResourceError;
							actor.ErrorText = $"Bitmap '{cacheName}' not in cache.";
						}
						else
						{
							actor.Image = cacheImgResource;
						}
					}
				}
				else
				{
					var resource = resourceBundleService.GetBitmap(image);
					if (resource == null)
					{
						actor.OptionFlags |= RenderOptionFlags.ResourceError;
						actor.ErrorText = $"Bitmap resource '{image}' not found.";
					}
					else
					{
						actor.Image = resource;
					}
				}

			}

			// The size is set after the image so that these values, not any image size, are final.
			actor.Width = width;
			actor.Height = height;

			// addToFront puts the actor first in the scene order; otherwise it is appended after
			// existing actors.
			if (addToFront)
			{
				scene.AddFirst(actor);
				return;
			}

			scene.AddLast(actor);
		}

		/// <summary>
		/// Marks the actor for redraw.
		/// </summary>
		/// <param name="actorName">The name of the Actor to redraw.</param>
		[KernelFunction(Name = "kernel.markactordirty")]
		public static void MarkActorDirty(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.MarkDirty();
		}

		/// <summary>
		/// Sets a tag value on the Actor.
		/// </summary>
		/// <param name="actorName">The actor name to set the value on.</param>
		/// <param name="tag">The tag value to set.</param>
		[KernelFunction(Name = "kernel.setactortag")]
		public static void SetActorTag(string actorName, object tag)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Tag = tag;
		}

		/// <summary>
		/// Sets the actor text.
		/// </summary>
		/// <param name="actorName">The name of the Actor text to set.</param>
		/// <param name="text">The text to set on the Actor.</param>
		[KernelFunction(Name = "kernel.setactortext")]
		public static void SetActorText(string actorName, string text)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Text = text;
		}

		/// <summary>
		/// Sets the HTML content of an Actor.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <param name="html">The HTML content to set.</param>
		[KernelFunction(Name = "kernel.setactorhtml")]
		public static void SetActorHtml(string actorName, string html)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Html = html;
		}

		/// <summary>
		/// Sets the actor anchor of which the actor's position is anchored to another actor.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <param name="relativeActor">The name of the actor, the other actor's location will be used to set the position of the given actor.</param>
		[KernelFunction(Name = "kernel.setrelativeactor")]
		public static void SetReleativeToActor(string actorName, string relativeActor)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.RelativeToActorName = relativeActor;
		}

		/// <summary>
		/// Sets the alignment of the text horizontally (X).
		/// </summary>
		/// <param name="actorName">The actor name to set the alignment on.</param>
		/// <param name="alignment">The alignment to set (NEAR, CENTER, FAR).</param>
		[KernelFunction(Name = "kernel.setactortextalignx")]
		public static void SetActorTextAlignX(string actorName, string alignment)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			// Unrecognized or null text falls back to Near, and matching ignores case, so "center"
			// and "CENTER" both work.
			actor.HorizontalAlignment = Enum<StringAlignment>.ParseIgnoringCase(alignment, StringAlignment.Near);
		}

		/// <summary>
		/// Sets the actor's text alignment on the Y axis.
		/// </summary>
		/// <param name="actorName">The name of the Actor to set the text alignment on.</param>
		/// <param name="alignment">The enum value for the alignment.  Can be NEAR, CENTER, FAR.</param>
		[KernelFunction(Name = "kernel.setactortextaligny")]
		public static void SetActorTextAlignY(string actorName, string alignment)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.VerticalAlignment = Enum<StringAlignment>.ParseIgnoringCase(alignment, StringAlignment.Near);
		}

		/// <summary>
		/// Sets the foreground color of the Actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the foreground color on.</param>
		/// <param name="foregroundColor">The value of the foreground color.  Expects: Tuple or color name.</param>
		[KernelFunction(Name = "kernel.setactorforegroundcolor")]
		public static void SetActorForegroundColor(string actorName, object foregroundColor)
		{
			var actor = GetActor(actorName);

			// A null color returns early, and an unconvertible value leaves the current color
			// unchanged.
			if (actor == null || foregroundColor == null)
			{
				return;
			}

			var convColor = GetColorFromValue(foregroundColor);

			if (convColor.HasValue)
			{
				actor.ForegroundColor = convColor.Value;
			}
		}

		/// <summary>
		/// Sets the background color of the Actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the background color of.</param>
		/// <param name="backgroundColor">The value of the background color.  Expects: Tuple or color name.</param>
		[KernelFunction(Name = "kernel.setactorbackgroundcolor")]
		public static void SetActorBackgroundColor(string actorName, object backgroundColor)
		{
			var actor = GetActor(actorName);

			if (actor == null || backgroundColor == null)
			{
				return;
			}

			var convColor = GetColorFromValue(backgroundColor);

			if (convColor.HasValue)
			{
				actor.BackgroundColor = convColor.Value;
			}
		}

		/// <summary>
		/// Sets the gradient target color of the actor.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <param name="gradientTargetColor">The object representing the target color, lua tupple or color name.</param>
		[KernelFunction(Name = "kernel.setactorgradienttargetcolor")]
		public static void SetActorGradientTargetColor(string actorName, object gradientTargetColor)
		{
			var actor = GetActor(actorName);

			if (actor == null || gradientTargetColor == null)
			{
				return;
			}

			var convColor = GetColorFromValue(gradientTargetColor);

			if (convColor.HasValue)
			{
				actor.GradientTargetColor = convColor.Value;
			}
		}

		/// <summary>
		/// Sets the gradient angle of the actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the value on.</param>
		/// <param name="gradientAngle">The angle to draw the gradient itself.</param>
		[KernelFunction(Name = "kernel.setactorgradientangle")]
		public static void SetActorGradientAngle(string actorName, float gradientAngle)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.GradientAngle = gradientAngle;
		}

		/// <summary>
		/// Sets the image of the Actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the image on.</param>
		/// <param name="resourceName">The name of the image from the resource bundle to load/set.</param>
		[KernelFunction(Name = "kernel.setactorimage")]
		public static void SetActorImage(string actorName, string resourceName)
		{
			var actor = GetActor(actorName);

			if (actor == null || string.IsNullOrEmpty(resourceName))
			{
				return;
			}

			// Unlike CreateActor, a missing cache service throws here, and a missing image or
			// bitmap is assigned as null without setting ResourceError, which clears any current
			// image.
			if (resourceName.StartsWith("cache:"))
			{
				var cache = ServiceLocator.Instance.GetService<IBitmapCacheService>();
				// Substring(6) drops exactly the six characters of "cache:"; for example
				// "cache:logo" looks up "logo".
				actor.Image = cache.GetImage(resourceName.Substring(6));
			}
			else
			{
				var bundle = ServiceLocator.Instance.GetService<IResourceBundleService>();
				actor.Image = bundle.GetBitmap(resourceName);
			}
		}

		/// <summary>
		/// Determines if the given actor has an image set, or is null.
		/// </summary>
		/// <param name="actorName">The name of the actor to interrogate.</param>
		/// <returns>True if the image is set, otherwise false.</returns>
		[KernelFunction(Name = "kernel.isactorimageset")]
		public static bool IsActorImageSet(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return false;
			}

			return actor.Image != null;
		}

		/// <summary>
		/// Determines if the given actor is visible or not.
		/// </summary>
		/// <param name="actorName">The name of the actor to interrorgate.</param>
		/// <returns>True if the actor is visible, otherwise false.</returns>
		[KernelFunction(Name = "kernel.isactorvisible")]
		public static bool IsActorVisible(string actorName)
		{
			var actor = GetActor(actorName);
			return actor != null && actor.Visible;
		}

		/// <summary>
		/// Determines if the given actor is enabled or not.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <returns>True if the actor is enabled, false otherwise.</returns>
		[KernelFunction(Name = "kernel.isactorenabled")]
		public static bool IsActorEnabled(string actorName)
		{
			var actor = GetActor(actorName);
			return actor != null && actor.Enabled;
		}

		/// <summary>
		/// Clears the image of the Actor handle.
		/// </summary>
		/// <param name="actorName">The name of the actor to clear image on.</param>
		[KernelFunction(Name = "kernel.clearactorimage")]
		public static void ClearActorImage(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			try
			{
				// Clearing the image is wrapped in a try block so that an exception from the
				// setter is logged and never reaches the script.
				actor.Image = null;
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Log("An unhandled exception was raised in ActorFunctions.ClearActorImage.", ex);
			}
		}

		/// <summary>
		/// Sets the opacity of an actor.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <param name="opacity">The opacity of the actor, 0.0 = invisible, 1.0 = opaque.</param>
		[KernelFunction(Name = "kernel.setactoropacity")]
		public static void SetActorOpacity(string actorName, float opacity)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Opacity = opacity;
		}

		/// <summary>
		/// Sets the actor location.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the location on.</param>
		/// <param name="x">The X value to set, relative to the current view window if any.</param>
		/// <param name="y">The Y value to set, relative to the current view window if any.</param>
		[KernelFunction(Name = "kernel.setactorlocation")]
		public static void SetActorLocation(string actorName, int x, int y)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			var viewFrame = ServiceLocator.Instance.GetService<IViewService>().PeekViewFrame()?.ViewFrame as IViewFrame;

			if (viewFrame != null && viewFrame.ViewWindow.HasValue)
			{
				// The same window offset as in CreateActor; MoveActorX and MoveActorY add raw
				// deltas and need no offset.
				actor.X = x + viewFrame.ViewWindow.Value.X;
				actor.Y = y + viewFrame.ViewWindow.Value.Y;
			}
			else
			{
				actor.X = x;
				actor.Y = y;
			}
		}

		/// <summary>
		/// Advances the current frame number of the actor's resource.
		/// </summary>
		/// <param name="actorName">The actor name to interrogate.</param>
		[KernelFunction(Name = "kernel.setactorframe")]
		public static void SetActorFrame(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			// Each call advances the frame by one; there is no wrap or bound here.
			actor.FrameNumber++;
		}

		/// <summary>
		/// Gets the actor 'X' axis.
		/// </summary>
		/// <param name="actorName">The name of the actor to request the X value from.</param>
		/// <returns>The 'X' value of the actor, if found, otherwise 0.</returns>
		[KernelFunction(Name = "kernel.getactorx")]
		public static int GetActorX(string actorName)
		{
			var actor = GetActor(actorName);
			return actor?.X ?? 0;
		}

		/// <summary>
		/// Gets the actor 'Y' axis.
		/// </summary>
		/// <param name="actorName">The name of the actor to request the Y value from.</param>
		/// <returns>The 'Y' value of the actor, if found, otherwise 0.</returns>
		[KernelFunction(Name = "kernel.getactory")]
		public static int GetActorY(string actorName)
		{
			var actor = GetActor(actorName);
			return actor?.Y ?? 0;
		}

		/// <summary>
		/// Moves an actor's X value by a relative amount.
		/// </summary>
		/// <param name="actorName">The name of the actor to move.</param>
		/// <param name="pixels">The pixels to move (supports negative numbers).</param>
		[KernelFunction(Name = "kernel.moveactorx")]
		public static void MoveActorX(string actorName, int pixels)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.X += pixels;
		}

		/// <summary>
		/// Moves an actor's Y value by a relative amount.
		/// </summary>
		/// <param name="actorName">The name of the actor to move.</param>
		/// <param name="pixels">The pixels to move (supports negative numbers).</param>
		[KernelFunction(Name = "kernel.moveactory")]
		public static void MoveActorY(string actorName, int pixels)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Y += pixels;
		}

		/// <summary>
		/// Sets the actor 'X' value.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the X value on.</param>
		/// <param name="x">The new X value.</param>
		[KernelFunction(Name = "kernel.setactorx")]
		public static void SetActorX(string actorName, int x)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			var viewFrame = ServiceLocator.Instance.GetService<IViewService>().PeekViewFrame()?.ViewFrame as IViewFrame;

			if (viewFrame != null && viewFrame.ViewWindow.HasValue)
			{
				actor.X = x + viewFrame.ViewWindow.Value.X;
			}
			else
			{
				actor.X = x;
			}
		}

		/// <summary>
		/// Sets the actor 'Y' value.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the Y value on.</param>
		/// <param name="y">The new Y value.</param>
		[KernelFunction(Name = "kernel.setactory")]
		public static void SetActorY(string actorName, int y)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			var viewFrame = ServiceLocator.Instance.GetService<IViewService>().PeekViewFrame()?.ViewFrame as IViewFrame;

			if (viewFrame != null && viewFrame.ViewWindow.HasValue)
			{
				actor.Y = y + viewFrame.ViewWindow.Value.Y;
			}
			else
			{
				actor.Y = y;
			}
		}

		/// <summary>
		/// Gets the height of the Actor.
		/// </summary>
		/// <param name="actorName">The name of the Actor to interrogate for height.</param>
		/// <returns>An integer representing the actor height in pixels, otherwise 0.</returns>
		[KernelFunction(Name = "kernel.getactorheight")]
		public static int GetActorHeight(string actorName)
		{
			var actor = GetActor(actorName);
			return actor?.Height ?? 0;
		}

		/// <summary>
		/// Gets the width of the Actor.
		/// </summary>
		/// <param name="actorName">The name of the Actor to interrogate for width.</param>
		/// <returns>An integer representing the actor width in pixels, otherwise 0.</returns>
		[KernelFunction(Name = "kernel.getactorwidth")]
		public static int GetActorWidth(string actorName)
		{
			var actor = GetActor(actorName);
			return actor?.Width ?? 0;
		}

		/// <summary>
		/// Sets the height of the actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set on.</param>
		/// <param name="height">The height in pixels to set the actor to.</param>
		[KernelFunction(Name = "kernel.setactorheight")]
		public static void SetActorHeight(string actorName, int height)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Height = height;
		}

		/// <summary>
		/// Sets the width of the actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set on.</param>
		/// <param name="width">The width in pixels to set the actor to.</param>
		[KernelFunction(Name = "kernel.setactorwidth")]
		public static void SetActorWidth(string actorName, int width)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Width = width;
		}

		/// <summary>
		/// Sets the size (width/height) of the actor.
		/// </summary>
		/// <param name="actorName">The name of the actor.</param>
		/// <param name="width">The width to set the actor to.</param>
		/// <param name="height">The height to set the actor to.</param>
		[KernelFunction(Name = "kernel.setactordimension")]
		public static void SetActorDimension(string actorName, int width, int height)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Width = width;
			actor.Height = height;
		}

		/// <summary>
		/// Measures the text of an actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to measure.</param>
		/// <returns>A lua table of content { width, height, characters_fitted, lines_filled }.</returns>
		[KernelFunction(Name = "kernel.measureactortext")]
		public static LuaTable MeasureActorText(string actorName)
		{
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

			if (scene == null || string.IsNullOrEmpty(actorName))
			{
				return null;
			}

			var actor = scene.GetActor(actorName);

			if (actor == null)
			{
				return null;
			}

			// Build a table.
			var table = new LuaTable(KernelService.Instance.LuaRuntime);
			// The measured values are copied into the table, which is returned to the script.
			var result = actor.MeasureText();

			table["width"] = result.Size.Width;
			table["height"] = result.Size.Height;
			table["characters_fitted"] = result.CharactersFitted;
			table["lines_filled"] = result.LinesFilled;

			return table;
		}

		/// <summary>
		/// Hides the named actor in the default scene.
		/// </summary>
		/// <param name="actorName">The actor name to hide.</param>
		[KernelFunction(Name = "kernel.hideactor")]
		public static void HideActor(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Visible = false;
		}

		/// <summary>
		/// Shows the named actor in the default scene.
		/// </summary>
		/// <param name="actorName">The actor name to show.</param>
		[KernelFunction(Name = "kernel.showactor")]
		public static void ShowActor(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Visible = true;
		}

		/// <summary>
		/// Hides or shows an actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to target.</param>
		/// <param name="value">True to show this actor, false to hide.</param>
		public static void SetActorVisible(string actorName, bool value)
		{
			if (value)
			{
				ShowActor(actorName);
				return;
			}

			HideActor(actorName);
		}

		/// <summary>
		/// Removes the specified actor from the default scene.
		/// </summary>
		/// <param name="actorName">The actor to remove.</param>
		[KernelFunction(Name = "kernel.removeactor")]
		public static void RemoveActor(string actorName)
		{
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

			if (scene == null)
			{
				return;
			}

			// The empty using block disposes the removed actor at once; a name that is not found
			// gives null, which the using statement skips.
			using (scene.Remove(actorName))
			{
			}
		}

		/// <summary>
		/// Removes the specified collection of actors.
		/// </summary>
		/// <param name="actorNames">The list of actor names to remove.</param>
		[KernelFunction(Name = "kernel.removeactors")]
		public static void RemoveActors(LuaTable actorNames)
		{
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

			if (scene == null || actorNames == null)
			{
				return;
			}

			// Drawing is suspended so the scene is not redrawn once per removed actor; it is
			// resumed even if a cast or removal throws.
			scene.SuspendDrawing();

			try
			{
				foreach (var i in actorNames.Keys)
				{
					// Remove and dispose if found.
					using (scene.Remove((string)actorNames[i]))
					{
					}
				}
			}
			finally
			{
				scene.ResumeDrawing();
			}
			// The table is disposed only on the normal path; the early return for a null scene
			// leaves it undisposed.
			actorNames.Dispose();
		}

		/// <summary>
		/// Clears all actors from the default scene
		/// </summary>
		[KernelFunction(Name = "kernel.clearactors")]
		public static void ClearActors()
		{
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");

			if (scene == null)
			{
				return;
			}

			scene.Clear();
		}

		/// <summary>
		/// Centers the actor horizontaly.
		/// </summary>
		/// <param name="actorName">The actor should be in the default scene.</param>
		[KernelFunction(Name = "kernel.centeractorx")]
		public static void CenterActorX(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.CenterHorizontally();
		}

		/// <summary>
		/// Centers the actor vertically.
		/// </summary>
		/// <param name="actorName">The actor must be in the default scene.</param>
		[KernelFunction(Name = "kernel.centeractory")]
		public static void CenterActorY(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.CenterVertically();
		}

		/// <summary>
		/// Enables an actor.  Enabled actors are clickable.
		/// </summary>
		/// <param name="actorName">The actor which should be in the default scene.</param>
		[KernelFunction(Name = "kernel.enableactor")]
		public static void EnableActor(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Enabled = true;
		}

		/// <summary>
		/// Disables an actor.  Disabled actors are not clickable.
		/// </summary>
		/// <param name="actorName">The actor name to disable in the default scene.</param>
		[KernelFunction(Name = "kernel.disableactor")]
		public static void DisableActor(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.Enabled = false;
		}

		/// <summary>
		/// Registeres a handler to callback when an actor was clicked.
		/// </summary>
		/// <param name="actorName">The actor name that is clickable in the default scene.</param>
		/// <param name="hitHandler">The handler to invoke when the actor is clicked.</param>
		[KernelFunction(Name = "kernel.registeractorhitnotify")]
		public static void RegisterActorHitNotify(string actorName, HitHandler hitHandler)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}
			// The actor is looked up before the handler is checked, so a null handler on an
			// unknown actor returns silently without the warning.
			if (hitHandler == null)
			{
				LogHelper.Instance.Log("WARNING: hitHandler is null in kernel.registeractorhitnotify for actorName = '{0}'!", actorName);
				return;
			}

			// Only one handler is kept per actor: earlier handlers are cleared first, so calling
			// this again replaces the handler rather than adding a second one.
			actor.ClearHit();
			// The lambda drops the sender and event args; the script handler receives no arguments
			// and must use the last-hit name or tag to learn which actor was tapped.
			actor.Hit += (o, e) => { hitHandler.Invoke(); };
		}

		/// <summary>
		/// Immediately invokes the actor hit handler.
		/// </summary>
		/// <param name="actorName">The actor whos handler should be invoked.</param>
		[KernelFunction(Name = "kernel.executehitnotify")]
		public static void ExecuteHitNotify(string actorName)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			// This runs the same handler a tap would, without any hit test, so it also fires for
			// hidden or disabled actors.
			actor.RaiseHit();
		}

		/// <summary>
		/// Gets actors by a tag counterpart value, if it exists.
		/// </summary>
		/// <param name="tag">The tag value to string comparison.</param>
		/// <returns>A LuaTable of the names of the actors that match.</returns>
		[KernelFunction(Name = "kernel.getactorsbytag")]
		public static LuaTable GetActorsByTag(string tag)
		{
			// Find them and build a simple table.
			var table = new LuaTable(KernelService.Instance.LuaRuntime);
			// Unlike the other lookups this does not guard against a missing default scene, so
			// GetScene returning null throws here.
			var values = ServiceLocator.Instance.GetService<IRenderingService>()
							.GetScene("Default").GetActorByTag(tag);
			// Lua arrays are 1-based, so names are stored at 1, 2, 3 and so on; with no matches
			// the table stays empty.
			var index = 1;

			foreach (var actor in values)
			{
				table[index++] = actor.Name;
			}

			// Free.
			KernelService.Instance.LuaRuntime["actors_by_tag"] = null;

			return table;
		}

		/// <summary>
		/// Gets the name of the actor in the default scene with the given tab order.
		/// </summary>
		/// <param name="tabOrder">The tab order to find an actor with.</param>
		/// <returns>The actor name, otherwise null.</returns>
		[KernelFunction(Name = "kernel.getactorbytaborder")]
		public static string GetActorByTabOrder(int tabOrder)
		{
			// This also calls GetActorByTabOrder without checking the scene for null.
			var actor = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default").GetActorByTabOrder(tabOrder);
			return actor?.Name;
		}

		/// <summary>
		/// Gets the current tag object of the actor, if any.
		/// </summary>
		/// <param name="name">The name of the actor.</param>
		/// <returns>The tag value of the actor, if found.</returns>
		[KernelFunction(Name = "kernel.getactortag")]
		public static object GetActorTag(string name)
		{
			var actor = GetActor(name);
			return actor?.Tag;
		}

		/// <summary>
		/// Gets the current text value of the actor.
		/// </summary>
		/// <param name="name">The name of the actor to get the text value for.</param>
		/// <returns>The string value.</returns>
		[KernelFunction(Name = "kernel.getactortext")]
		public static string GetActorText(string name)
		{
			var actor = GetActor(name);
			return actor?.Text;
		}

		/// <summary>
		/// Sets the tab stops collection on the actor, expects an array table.
		/// </summary>
		/// <param name="name">The name of the actor to target.</param>
		/// <param name="tabStops">The tab stops to define for this actor.</param>
		[KernelFunction(Name = "kernel.setactortabstops")]
		public static void SetActorTabStops(string name, object tabStops)
		{
			var actor = GetActor(name);

			if (actor == null)
			{
				return;
			}

			// Verify arguments.
			if (!(tabStops is LuaTable table))
			{
				return;
			}

			// Normalize.
			actor.TabStops = table.ToList<float>().ToArray();
			table.Dispose();
		}

		/// <summary>
		/// Gets the tab order of the specified actor, if any is defined.
		/// </summary>
		/// <param name="actorName">The actor name to ask for tab order value.</param>
		/// <returns>The tab order integer, if any defined, otherwise null.</returns>
		[KernelFunction(Name = "kernel.gettaborder")]
		public static int? GetTabOrder(string actorName)
		{
			var actor = GetActor(actorName);
			return actor?.TabOrder;
		}

		/// <summary>
		/// Sets the tab order of the specified actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to set the tab order for.</param>
		/// <param name="tabOrder">The tab order to set.</param>
		[KernelFunction(Name = "kernel.settaborder")]
		public static void SetTabOrder(string actorName, int tabOrder)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.TabOrder = tabOrder;
		}

		/// <summary>
		/// Sets the border color.
		/// </summary>
		/// <param name="actorName">The actor to modify.</param>
		/// <param name="value">The value, a color name or tupple.</param>
		[KernelFunction(Name = "kernel.setbordercolor")]
		public static void SetBorderColor(string actorName, object value)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			var val = GetColorFromValue(value);
			if (!val.HasValue)
			{
				return;
			}

			actor.BorderColor = val.Value;
		}

		/// <summary>
		/// Sets the border stroke weight.
		/// </summary>
		/// <param name="actorName">The actor to modify.</param>
		/// <param name="weight">The weight.</param>
		[KernelFunction(Name = "kernel.setborderstrokeweight")]
		public static void SetBorderStrokeWeight(string actorName, float weight)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.StrokeWeight = weight;
		}

		/// <summary>
		/// Sets the corner size of supporting actors.
		/// </summary>
		/// <param name="actorName">The actor to affect.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		[KernelFunction(Name = "kernel.setcornersize")]
		public static void SetCornerSize(string actorName, int width, int height)
		{
			var actor = GetActor(actorName);

			if (actor == null)
			{
				return;
			}

			actor.CornerSize = new Size(width, height);
		}

		/// <summary>
		/// Clears the corner size of supporting actors.
		/// </summary>
		/// <param name="actorName">The actor to affect.</param>
		[KernelFunction(Name = "kernel.clearcornersize")]
		public static void ClearCornerSize(string actorName)
		{
			var actor = GetActor(actorName);
			if (actor == null)
			{
				return;
			}

			// Null removes the corner size, unlike a zero size from SetCornerSize.
			actor.CornerSize = null;
		}

		/// <summary>
		/// Gets the tag of the last hit actor.
		/// </summary>
		/// <returns>The last hit actor's tag, if set, otherwise null.</returns>
		[KernelFunction(Name = "kernel.getlasthitactortag")]
		public static object GetLastHitActorTag()
		{
			var viewService = ServiceLocator.Instance.GetService<IViewService>();

			if (viewService == null)
			{
				return null;
			}

			return viewService.LastHitActorTag;
		}

		/// <summary>
		/// Sets the last hit tag.
		/// </summary>
		/// <param name="actorTag">The tag.</param>
		[KernelFunction(Name = "kernel.setlasthitactortag")]
		public static void SetLastHitActorTag(string actorTag)
		{
			var viewService = ServiceLocator.Instance.GetService<IViewService>();
			if (viewService == null)
			{
				return;
			}

			viewService.LastHitActorTag = actorTag;
		}

		/// <summary>
		/// Gets the name of the last hit actor.
		/// </summary>
		/// <returns>System.String.</returns>
		[KernelFunction(Name = "kernel.getlasthitactorname")]
		public static string GetLastHitActorName()
		{
			var viewService = ServiceLocator.Instance.GetService<IViewService>();
			if (viewService == null)
			{
				return null;
			}

			return viewService.LastHitActorName;
		}

		/// <summary>
		/// Sets the last hit actor name, via Kernel function.
		/// </summary>
		/// <param name="actorName">The actor name to change.</param>
		[KernelFunction(Name = "kernel.setlasthitactorname")]
		public static void SetLastHitActorName(string actorName)
		{
			var viewService = ServiceLocator.Instance.GetService<IViewService>();
			if (viewService == null)
			{
				return;
			}

			viewService.LastHitActorName = actorName;
		}

		/// <summary>
		/// Gets the position of the text region in X,Y,Width,Height for a given actor.
		/// </summary>
		/// <param name="actorName">The name of the actor to check.</param>
		/// <returns>A string X,Y,Width,Height value of the region, or all zeros if the actor is not found.</returns>
		[KernelFunction(Name = "kernel.getactortextregion")]
		public static string GetActorTextRegion(string actorName)
		{
			var actor = GetActor(actorName);
			if (actor == null)
			{
				// The result is a comma-and-space separated string, not a table, so scripts must
				// split it; a missing actor gives "0, 0, 0, 0", the same string as a zero-sized
				// region at the origin.
				return "0, 0, 0, 0";
			}

			// TextRegion is nullable, so an actor that was never given a text region returns the
			// zero string.
			if (!actor.TextRegion.HasValue)
			{
				return "0, 0, 0, 0";
			}

			var value = actor.TextRegion.Value;
			return $"{value.X}, {value.Y}, {value.Width}, {value.Height}";
		}

		/// <summary>
		/// Gets the opacity of a given actor.
		/// </summary>
		/// <param name="actorName">The actor to get the opacity value from.</param>
		/// <returns>The opacity of the actor.</returns>
		[KernelFunction(Name = "kernel.getactoropacity")]
		public static float GetActorOpacity(string actorName)
		{
			var actor = GetActor(actorName);
			// A missing actor reports 1.0 (opaque), not 0, so scripts cannot tell "not found" from
			// "fully opaque".
			return actor == null ? 1.0f : actor.Opacity;
		}

		/// <summary>
		/// Gets an actor from the default scene.
		/// </summary>
		/// <param name="name">The name of the actor.</param>
		/// <returns>The actor, if found.</returns>
		public static IActor GetActor(string name)
		{
			var scene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
			// Every name-based function resolves through the "Default" scene; a missing scene or
			// name gives null and the caller returns quietly.
			return scene?.GetActor(name);
		}

		/// <summary>
		/// Gets the Color value from a Lua table or string.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A Color reference, if found.</returns>
		private static Color? GetColorFromValue(object value)
		{
			// Accepts a Lua table or a color name string; any other type, including numbers and
			// null, yields null so callers leave the existing color unchanged.
			if (value is LuaTable table)
			{
				var valueColor = table.ToColor();
				if (valueColor.HasValue)
				{
					// The table is only disposed when conversion fails; on success it is left for
					// the caller or the Lua runtime to release.
					return valueColor.Value;
				}

				table.Dispose();
			}
			else if (value is string convVal)
			{
				// Color.FromName never returns null: an unknown name gives a color whose A, R, G
				// and B are all zero, so a misspelled name renders as fully transparent and does
				// not fall through to the null result.
				return Color.FromName(convVal);
			}

			return null;
		}
	}
}
