/*
 * Builds and runs an on-screen email keyboard in the active render scene. The constructor resolves
 * the rendering, font, image and macro services, and DisplayEmailLayout then draws the background
 * bar, the header, the entry box and the key rows. The typed text lives in the "KeyBoard:Text"
 * macro, which the entry label shows through "${KeyBoard:Text}". Key, back and clear handlers edit
 * that macro and switch the OK button on once it holds four or more characters. OK runs the
 * registered validator and then the next callback, and cancel runs its callback or pops the view
 * stack. Register the callbacks and set the button texts before calling DisplayEmailLayout.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Mail;
using Brarito.Rental.Kernel.Views.Common;

namespace Brarito.Rental.Kernel.Views.KeyBoardView
{
    internal class KeyboardViewUI
    {
        /// <summary>
        /// Key labels for each row, from top to bottom; DisplayEmailLayout lays each row out left
        /// to right.
        /// </summary>
        private static string[] line1 = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
        private static string[] line2 = new string[] { "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P" };
        private static string[] line3 = new string[] { "A", "S", "D", "F", "G", "H", "J", "K", "L" };
        private static string[] line4 = new string[] { "Z", "X", "C", "V", "B", "N", "M", "-" };
        private static string[] line5 = new string[] { "_", "@", "." };
        private IBitmapCacheService _bitmapCacheService;
        private IRenderingService _rendService;
        private IFontCacheService _fontCacheService;
        private IResourceBundleService _resourceBundleService;
        private IStyleSheetService _styleSheetService;
        private IMacroService _macroService;
        private IViewService _viewService;
        /// <summary>
        /// Created in DisplayBackground; EnableOkButton and DisableOkButton need it, so the
        /// background must be drawn before either is called.
        /// </summary>
        private IActor _okButton;
        private IActor _okArrowButton;
        private Action _next;
        private Action _cancel;
        /// <summary>
        /// Takes the current text and returns an error message, where null or empty means the text
        /// passed.
        /// </summary>
        private Func<string, string> _validate;

        internal KeyboardViewType KeyboardType { get; set; }

        internal bool IsAda { get; set; }

        internal bool IsSpanish { get; set; }

        internal string ErrorMessage { get; set; }

        internal string CancelButtonText { get; set; }

        internal string OkButtonText { get; set; }

        internal KeyboardViewUI(string pageName, bool isAda, bool isSpanish)
        {
            // The parse is case-insensitive; a page name it cannot match leaves KeyboardType at
            // the enum's default value.
            Enum.TryParse<KeyboardViewType>(pageName, true, out var result);
            this.KeyboardType = result;
            this.IsAda = isAda;
            this.IsSpanish = isSpanish;
            this._bitmapCacheService = ServiceLocator.Instance.GetService<IBitmapCacheService>();
            this._fontCacheService = ServiceLocator.Instance.GetService<IFontCacheService>();
            this._macroService = ServiceLocator.Instance.GetService<IMacroService>();
            this._rendService = ServiceLocator.Instance.GetService<IRenderingService>();
            this._resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            this._styleSheetService = ServiceLocator.Instance.GetService<IStyleSheetService>();
            this._viewService = ServiceLocator.Instance.GetService<IViewService>();
        }

        internal void RegisterValidate(Func<string, string> onValidate) => this._validate = onValidate;

        internal void RegisterNext(Action action) => this._next = action;

        internal void RegisterCancel(Action action) => this._cancel = action;

        private void DisplayBackground()
        {
            IActor child1 = this._rendService.ActiveScene.CreateActor();
            child1.Name = "back_ground_image";
            child1.X = 0;
            child1.Y = 0;
            child1.Width = 1024;
            child1.Height = 768;
            child1.BackgroundColor = Color.White;
            child1.OptionFlags = RenderOptionFlags.AutoSize;
            // AddFirst puts the white full-screen fill behind every other actor, while the later
            // actors are appended on top.
            this._rendService.ActiveScene.AddFirst(child1);
            IActor child2 = this._rendService.ActiveScene.CreateActor();
            child2.X = 0;
            child2.Y = 654;
            child2.Width = 1024;
            // The footer band covers the area from y 654 to the bottom of the 768-pixel screen, so
            // its height is 114.
            child2.Height = 768 - child2.Y;
            child2.BackgroundColor = Color.FromArgb((int)byte.MaxValue, 56, 11, 69);
            child2.OptionFlags = RenderOptionFlags.AutoSize;
            this._rendService.ActiveScene.AddLast(child2);
            IActor child3 = this._rendService.ActiveScene.CreateActor();
            child3.X = 0;
            // A second band of the same colour starts 3 pixels lower, at y 657, with height 111,
            // and the marketing label is centred on it.
            child3.Y = child2.Y + 3;
            child3.Width = 1024;
            child3.Height = 768 - child3.Y;
            child3.BackgroundColor = Color.FromArgb((int)byte.MaxValue, 56, 11, 69);
            child3.OptionFlags = RenderOptionFlags.AutoSize;
            this._rendService.ActiveScene.AddLast(child3);
            if (this.KeyboardType != KeyboardViewType.Promo)
            {
                IActor actor1 = this._rendService.ActiveScene.CreateActor();
                actor1.Name = "marketing_label";
                actor1.X = 30;
                // Centres the 100-pixel label in the lower band: 657 + (111 − 100) / 2 = 657 + 5 =
                // 662, using integer division.
                actor1.Y = child3.Y + (child3.Height - 100) / 2;
                actor1.Width = 460;
                actor1.Height = 100;
                actor1.ForegroundColor = Color.FromArgb((int)byte.MaxValue, 128, 128, 128);
                actor1.OptionFlags = RenderOptionFlags.AutoSizeWidth;
                actor1.Font = this._fontCacheService.GetFont("font_akzidenz_regular_small");
                actor1.VerticalAlignment = StringAlignment.Center;
                actor1.Text = "${KeyBoard:MarketingLabel}";
                this._rendService.ActiveScene.AddLast(actor1);
            }
            Font font = this._fontCacheService.GetFont("font_target_small");
            this._okButton = this._rendService.ActiveScene.CreateActor().AddRubineButtonStyle();
            this._okButton.Name = "ok_button";
            this._okButton.X = 803;
            this._okButton.Y = 674;
            this._okButton.Width = 196;
            this._okButton.Height = 66;
            this._okButton.CornerSize = (Size?)new Size()
            {
                Width = 33,
                Height = 25
            };
            // Explicit texts set before the layout is drawn win over the built-in English and
            // Spanish defaults.
            this._okButton.Text = this.OkButtonText ?? (this.IsSpanish ? "   CONTINUAR" : "NEXT");
            this._okButton.Font = font;
            this._okButton.Hit += new EventHandler(this.OnOkButtonPress);
            this._okButton.HorizontalAlignment = StringAlignment.Near;
            this._rendService.ActiveScene.AddLast(this._okButton);
            this._okArrowButton = this._rendService.ActiveScene.CreateActor();
            this._okArrowButton.Name = "image_next_right_arrow";
            // Puts the arrow inside the OK button at x 935, or 950 in Spanish, and y 695, so it
            // follows the longer label.
            this._okArrowButton.X = this._okButton.X + 132 + (this.IsSpanish ? 15 : 0);
            this._okArrowButton.Y = this._okButton.Y + 21;
            this._okArrowButton.OptionFlags = RenderOptionFlags.IgnoreSize;
            this._okArrowButton.HitFlags = HitTestFlags.Rect;
            this._okArrowButton.Image = this.GetImage("image_next_white_arrow_big");
            // The arrow is wired to the same handler as the button, so a tap on either one
            // submits.
            this._okArrowButton.Hit += new EventHandler(this.OnOkButtonPress);
            this._rendService.ActiveScene.AddLast(this._okArrowButton);
            // The cancel button copies the OK button's row, size and corners and sits to its left
            // at x 583.
            IActor actor2 = this._rendService.ActiveScene.CreateActor().AddDarkGrayButtonStyle();
            actor2.Name = "cancel_button";
            actor2.X = 583;
            actor2.Y = this._okButton.Y;
            actor2.Width = this._okButton.Width;
            actor2.Height = this._okButton.Height;
            actor2.CornerSize = this._okButton.CornerSize;
            actor2.Text = this.CancelButtonText ?? (this.IsSpanish ? "NO GRACIAS" : "NO THANKS");
            actor2.Font = font;
            actor2.Hit += new EventHandler(this.OnCancelButtonPress);
            this._rendService.ActiveScene.AddLast(actor2);
        }

        private void DisplayHeader()
        {
            IActor child1 = this._rendService.ActiveScene.CreateActor();
            child1.Name = "message_label";
            child1.X = 28;
            child1.Y = 88;
            child1.Width = 808;
            child1.Height = 48;
            child1.OptionFlags = RenderOptionFlags.AutoSizeWidth;
            child1.Font = this._fontCacheService.GetFont("font_akzidenz_regular_small");
            child1.ForegroundColor = Color.FromArgb((int)byte.MaxValue, 44, 46, 50);
            // The header texts are macro placeholders, so their wording comes from whatever the
            // macro service holds for these keys.
            child1.Text = "${KeyBoard:MessageLabel}";
            this._rendService.ActiveScene.AddLast(child1);
            IActor child2 = this._rendService.ActiveScene.CreateActor();
            child2.Name = "error_label";
            child2.X = 80;
            child2.Y = 120;
            child2.Width = 808;
            child2.Height = 24;
            child2.OptionFlags = RenderOptionFlags.AutoSizeWidth;
            child2.Font = this._fontCacheService.GetFont("font_akzidenz_bold_small");
            child2.ForegroundColor = Color.Red;
            child2.VerticalAlignment = StringAlignment.Center;
            child2.HorizontalAlignment = StringAlignment.Center;
            // Shows whatever DisplayErrorMessage last wrote to "KeyBoard:ErrorLabel", and an empty
            // value hides the message.
            child2.Text = "${KeyBoard:ErrorLabel}";
            this._rendService.ActiveScene.AddLast(child2);
            IActor child3 = this._rendService.ActiveScene.CreateActor();
            child3.Name = "separator_1_top";
            child3.X = 10;
            child3.Y = 75;
            child3.Width = 1004;
            child3.Height = 4;
            child3.OptionFlags = RenderOptionFlags.AutoSize;
            child3.BackgroundColor = Color.FromArgb((int)byte.MaxValue, 44, 46, 50);
            this._rendService.ActiveScene.AddLast(child3);
            IActor child4 = this._rendService.ActiveScene.CreateActor();
            child4.Name = "panel_tag";
            child4.X = 30;
            child4.Y = 17;
            child4.OptionFlags = RenderOptionFlags.AutoSizeWidth;
            child4.Font = this._fontCacheService.GetFont("font_target_medium");
            child4.ForegroundColor = Color.FromArgb((int)byte.MaxValue, 44, 46, 50);
            child4.Text = "${KeyBoard:PanelTag}";
            this._rendService.ActiveScene.AddLast(child4);
        }

        public void ValidateInput()
        {
            // The validator's message is computed before the address check and is empty when no
            // validator is registered or it returns null.
            string macro = this._macroService["KeyBoard:Text"];
            string message = this._validate?.Invoke(macro) ?? string.Empty;
            // Input that MailAddress cannot parse counts as a mismatch; the validator's message is
            // shown only when the parsed address differs from the raw text.
            bool matches;
            try
            {
                matches = new MailAddress(macro).Address == macro;
            }
            catch (FormatException)
            {
                matches = false;
            }
            catch (ArgumentException)
            {
                matches = false;
            }
            if (!matches)
                this.DisplayErrorMessage(message);
        }

        private void DisplayErrorMessage(string message)
        {
            // Writing the macro changes what error_label shows, and marking the whole 1024×768
            // scene dirty makes it redraw. Passing an empty string clears the message.
            this._macroService["KeyBoard:ErrorLabel"] = message;
            this._rendService.ActiveScene.MakeDirty(new Rectangle()
            {
                X = 0,
                Y = 0,
                Height = 768,
                Width = 1024
            });
        }

        private void DisplayBackClearButtons(
          IStyleSheetStyle style,
          int x,
          int y)
        {
            Font font = this._fontCacheService.GetFont("font_akzidenz_bold_smaller");
            // ADA layouts use a narrower 100-pixel key, and others use 136 pixels.
            int? width = this.IsAda ? new int?(100) : new int?(136);
            // The leading spaces leave room for the back icon drawn at the button's left edge.
            string text = (this.IsSpanish ? (this.IsAda ? " " : string.Empty) + "       ATRÁS" : "         BACK");
            IActor character = this.CreateCharacter(font, style, text, x, y, width);
            character.HorizontalAlignment = StringAlignment.Near;
            // CreateCharacter wired OnCharacterHit, so it is removed here; without this a press
            // would also append the label text to the entry.
            character.Hit -= new EventHandler(this.OnCharacterHit);
            character.Hit += new EventHandler(this.OnBackSpaceHit);
            character.Name = "back_button";
            // Non-ADA buttons become taller and rounder with centred text, and the trim drops the
            // padding meant for left alignment.
            if (!this.IsAda)
            {
                character.CornerSize = (Size?)new Size()
                {
                    Height = 31,
                    Width = 31
                };
                character.Height = 66;
                character.HorizontalAlignment = StringAlignment.Center;
                character.Text = character.Text.TrimStart();
            }
            IActor child = this._rendService.ActiveScene.CreateActor();
            // The icon sits 10 pixels in from the button's left, or 2 for ADA Spanish, and is
            // wired to the same handler so tapping it also deletes.
            child.X = character.X + (this.IsAda && this.IsSpanish ? 2 : 10);
            child.Y = character.Y + (this.IsAda ? 20 : 24);
            child.Image = this.GetImage("image_back_icon");
            child.OptionFlags = RenderOptionFlags.IgnoreSize;
            child.HitFlags = HitTestFlags.Rect;
            child.Hit += new EventHandler(this.OnBackSpaceHit);
            this._rendService.ActiveScene.AddLast(child);
            // Promo keyboards get no clear button.
            if (this.KeyboardType == KeyboardViewType.Promo)
                return;
            string text1 = (this.IsSpanish ? (this.IsAda ? " " : string.Empty) + "     BORRAR  " : "        CLEAR");
            // Clear sits one button width plus a 14-pixel gap to the right of back, so at non-ADA
            // width 136 it starts at x + 150.
            IActor character1 = this.CreateCharacter(font, style, text1, x + character.Width + 14, y, new int?(character.Width));
            character1.HorizontalAlignment = StringAlignment.Near;
            character1.Hit -= new EventHandler(this.OnCharacterHit);
            character1.Hit += new EventHandler(this.OnClearHit);
            character1.Name = "clear_button";
            if (!this.IsAda)
            {
                character1.CornerSize = (Size?)new Size()
                {
                    Height = 31,
                    Width = 31
                };
                character1.Height = 66;
                character1.HorizontalAlignment = StringAlignment.Center;
                character1.Text = character1.Text.TrimStart();
            }
            IActor child1 = this._rendService.ActiveScene.CreateActor();
            child1.X = character1.X + (this.IsAda && this.IsSpanish ? 2 : 10);
            child1.Y = character1.Y + (this.IsAda ? 17 : 22);
            child1.Image = this.GetImage("image_clear_icon");
            child1.OptionFlags = RenderOptionFlags.IgnoreSize;
            child1.HitFlags = HitTestFlags.Rect;
            child1.Hit += new EventHandler(this.OnClearHit);
            this._rendService.ActiveScene.AddLast(child1);
        }

        internal void DisplayEmailLayout()
        {
            Font font1 = this._fontCacheService.GetFont("font_target_small_bold");
            Font font2 = this._fontCacheService.GetFont("font_akzidenz_bold_tiny");
            // Every letter, domain and space key uses the common "rubine_button_style" from this
            // style sheet.
            IStyleSheet styleSheet = ServiceLocator.Instance.GetService<IStyleSheetService>().GetStyleSheet("style_sheet_common");
            IStyleSheetStyle style = styleSheet.GetStyle("rubine_button_style");
            // Drawing is held off while the scene is built, so it is never shown half-built;
            // ResumeDrawing at the end releases it.
            this._rendService.ActiveScene.SuspendDrawing();
            // The background must come first because it creates _okButton and _okArrowButton,
            // which DisableOkButton uses below.
            this.DisplayBackground();
            this.DisplayHeader();
            IActor child1 = this._rendService.ActiveScene.CreateActor();
            child1.Name = "text_label";
            child1.X = 67;
            child1.Y = 147;
            // The promo entry box is wider because the space for the back and clear keys beside it
            // is not used there.
            child1.Width = this.KeyboardType == KeyboardViewType.Promo ? 706 : 615;
            child1.Height = 67;
            child1.Text = "${KeyBoard:Text}";
            child1.ForegroundColor = Color.FromArgb(0, 0, 0);
            child1.VerticalAlignment = StringAlignment.Center;
            child1.HorizontalAlignment = StringAlignment.Center;
            child1.Font = font1;
            child1.StrokeWeight = 3f;
            child1.Image = this.GetImage("image_email_entry_box");
            child1.OptionFlags = RenderOptionFlags.AutoSizeWidth | RenderOptionFlags.IgnoreSize;
            this._rendService.ActiveScene.AddLast(child1);
            int startXPos = -3;
            int startYPos = this.IsAda ? 290 : 227;
            int offsetX = 70;
            int offsetCounter = 1;
            int offsetXAdditional = !this.IsAda && this.KeyboardType == KeyboardViewType.Promo ? 6 : 0;
            // offsetCounter is captured and advances once per key, so the keys land at −3 + 70·n,
            // giving 67, 137 and so on up to 697. Promo non-ADA adds 6 per step (73, 149, …).
            // After the ten keys the counter is 11.
            KeyboardViewUI.line1.ForEach<string>((Action<string>)(character => this.CreateCharacter(font1, style, character, startXPos + (offsetX + offsetXAdditional) * offsetCounter++, startYPos)));
            // For ADA, back and clear continue the digit row at −3 + 70·11 = 767, y 290. Otherwise
            // they sit beside the entry box at 67 + 615 + 14 = 696, y 147, or 787 for promo.
            int x = this.IsAda ? startXPos + offsetX * offsetCounter : child1.X + child1.Width + 14;
            int y = this.IsAda ? startYPos : child1.Y;
            this.DisplayBackClearButtons(style, x, y);
            if (!this.IsAda && this.KeyboardType != KeyboardViewType.Promo)
                this.CreateCharacter(font2, style, "@YAHOO.COM", startXPos + offsetX * offsetCounter++, startYPos, new int?(150));
            // Each following row resets the counter and moves 30 pixels right and 70 down, so row
            // two starts at 27 + 70 = 97 and y 297 in the non-ADA layout.
            offsetCounter = 1;
            startXPos += 30;
            startYPos += 70;
            KeyboardViewUI.line2.ForEach<string>((Action<string>)(character => this.CreateCharacter(font1, style, character, startXPos + offsetX * offsetCounter++, startYPos)));
            if (this.KeyboardType != KeyboardViewType.Promo)
                this.CreateCharacter(font2, style, "@GMAIL.COM", startXPos + offsetX * offsetCounter++, startYPos, new int?(150));
            offsetCounter = 1;
            startXPos += 30;
            startYPos += 70;
            KeyboardViewUI.line3.ForEach<string>((Action<string>)(character => this.CreateCharacter(font1, style, character, startXPos + offsetX * offsetCounter++, startYPos)));
            if (this.KeyboardType != KeyboardViewType.Promo)
                this.CreateCharacter(font2, style, "@HOTMAIL.COM", startXPos + offsetX * offsetCounter++, startYPos, new int?(160));
            offsetCounter = 1;
            startXPos += 30;
            startYPos += 70;
            KeyboardViewUI.line4.ForEach<string>((Action<string>)(character => this.CreateCharacter(font1, style, character, startXPos + offsetX * offsetCounter++, startYPos)));
            if (this.KeyboardType != KeyboardViewType.Promo)
                this.CreateCharacter(font2, style, this.IsAda ? "@YAHOO.COM" : "@AOL.COM", startXPos + offsetX * offsetCounter++, startYPos, new int?(170));
            offsetCounter = 1;
            startXPos += 30;
            startYPos += 70;
            int width = this.KeyboardType == KeyboardViewType.Promo ? 446 : 315;
            // The space key sits one step in from the row start: with startXPos at 117 it lands at
            // 187, width 315, or 446 for promo.
            IActor spaceButton = this.CreateCharacter(font1, style, "SPACE", startXPos + offsetX, startYPos, new int?(width));
            // Tag overrides the label so that pressing the key appends a single space and not the
            // word "SPACE".
            spaceButton.Tag = (object)" ";
            if (this.KeyboardType != KeyboardViewType.Promo)
            {
                // The symbol keys continue after the space key, with the base at 117 + 315 + 14 =
                // 446, so "_", "@" and "." fall at 516, 586 and 656.
                startXPos += spaceButton.Width + 14;
                KeyboardViewUI.line5.ForEach<string>((Action<string>)(character => this.CreateCharacter(font1, style, character, startXPos + offsetX * offsetCounter++, startYPos)));
                // After three symbol keys the counter is 4, so ".COM" lands at 446 + 280 = 726.
                this.CreateCharacter(font2, style, ".COM", startXPos + offsetX * offsetCounter, startYPos, new int?(126)).Name = "dotcom_button";
            }
            string macro = this._macroService["KeyBoard:Text"];
            // OK starts disabled and is enabled only when the text already present, for example
            // from an earlier visit, has at least four characters.
            this.DisableOkButton();
            if (macro.Length >= 4)
                this.EnableOkButton();
            this._rendService.ActiveScene.ResumeDrawing();
        }

        private IActor CreateCharacter(
          Font font,
          IStyleSheetStyle style,
          string text,
          int x,
          int y,
          int? width = null)
        {
            IActor actor = this._rendService.ActiveScene.CreateActor().AddRubineButtonStyle();
            // Spaces in the label become underscores in the actor name, so "SPACE" gives
            // "SPACE_button".
            actor.Name = text.Replace(" ", "_") + "_button";
            actor.X = x;
            actor.Y = y;
            // Keys are 56×56 unless a width is passed, as it is for the wider domain, space and
            // back/clear keys.
            actor.Width = width ?? 56;
            actor.Height = 56;
            // Tag holds the text that OnCharacterHit appends, so domain keys add their whole label
            // at once.
            actor.Tag = text;
            actor.Text = text;
            actor.Font = font;
            actor.Style = style;
            actor.StyleName = style.Name;
            actor.CornerSize = (Size?)new Size()
            {
                Height = 28,
                Width = 28
            };
            actor.Hit += new EventHandler(this.OnCharacterHit);
            actor.MarkDirty();
            this._rendService.ActiveScene.AddLast(actor);
            return actor;
        }

        private void OnCharacterHit(object sender, EventArgs e)
        {
            string macro = this._macroService["KeyBoard:Text"];
            this._rendService.ActiveScene.SuspendDrawing();
            // Appending happens only while the text is under 50 characters. The check comes before
            // the append, so at 49 characters ".COM" still fits and gives 53.
            if (macro.Length < 50)
            {
                this._macroService["KeyBoard:Text"] = macro + ((IActor)sender).Tag?.ToString();
                this.DisplayErrorMessage(string.Empty);
                // Compares the old length plus the appended text against 4, so "abc" plus "d"
                // makes 4 and enables OK.
                if (macro.Length + ((IActor)sender).Tag.ToString().Length >= 4)
                    this.EnableOkButton();
            }
            this._rendService.ActiveScene.ResumeDrawing();
        }

        private void OnClearHit(object sender, EventArgs e)
        {
            string macro = this._macroService["KeyBoard:Text"];
            this._rendService.ActiveScene.SuspendDrawing();
            // Empties the entry and clears any error message, without changing the OK button's
            // state.
            this._macroService["KeyBoard:Text"] = string.Empty;
            this.DisplayErrorMessage(string.Empty);
            this._rendService.ActiveScene.ResumeDrawing();
        }

        private void OnBackSpaceHit(object sender, EventArgs e)
        {
            string macro = this._macroService["KeyBoard:Text"];
            this._rendService.ActiveScene.SuspendDrawing();
            this.DisplayErrorMessage(string.Empty);
            if (macro != null && macro.Length > 0)
                this._macroService["KeyBoard:Text"] = macro.Substring(0, macro.Length - 1);
            // Uses the length before deletion, so "abcd" becomes "abc" and 4 − 1 = 3 disables OK.
            // An empty entry gives −1 and also disables it.
            if (macro.Length - 1 < 4)
                this.DisableOkButton();
            this._rendService.ActiveScene.ResumeDrawing();
        }

        private void OnOkButtonPress(object sender, EventArgs e)
        {
            string macro = this._macroService["KeyBoard:Text"];
            // Any non-empty result counts as a failure: the message is shown and the next callback
            // is not run.
            string str = this._validate(macro);
            if (!string.IsNullOrEmpty(str))
            {
                this.DisplayErrorMessage(str);
                LogHelper.Instance.Log("Keyboard - Failed Validation.");
            }
            else
            {
                IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
                // The analytics event is recorded only while a shopping session is active, and
                // both services may be absent.
                if (service != null && service.GetCurrentSession() != null)
                    ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("KeyboardOk");
                // With no next callback registered, a valid OK press does nothing further.
                this._next?.Invoke();
            }
        }

        private void OnCancelButtonPress(object sender, EventArgs e)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service != null && service.GetCurrentSession() != null)
                ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("KeyboardCancel");
            if (this._cancel != null)
            {
                this._cancel();
            }
            else
            {
                IViewService service1 = ServiceLocator.Instance.GetService<IViewService>();
                // Without a cancel callback, cancel goes back to the previous view, but only when
                // another view lies beneath this one; with a single view on the stack it does
                // nothing.
                if (service1.Stack.Count <= 1)
                    return;
                service1.Pop();
                service1.Show();
            }
        }

        private void EnableOkButton()
        {
            // The button and its arrow are switched together so that either hit target follows the
            // same state. The image and the Spanish alignment are reapplied the same way in both
            // states.
            this._okButton.Enabled = true;
            if (this.IsSpanish)
                this._okButton.HorizontalAlignment = StringAlignment.Near;
            this._okArrowButton.Enabled = true;
            this._okArrowButton.Image = this.GetImage("image_next_white_arrow_big");
        }

        private void DisableOkButton()
        {
            this._okButton.Enabled = false;
            if (this.IsSpanish)
                this._okButton.HorizontalAlignment = StringAlignment.Near;
            this._okArrowButton.Enabled = false;
            this._okArrowButton.Image = this.GetImage("image_next_white_arrow_big");
        }

        /// <summary>
        /// Looks in the bitmap cache first and falls back to the resource bundle when the cache
        /// returns null.
        /// </summary>
        private Image GetImage(string name) => this._bitmapCacheService.GetImage(name) ?? this._resourceBundleService.GetBitmap(name);
    }
}
