/*
 * Builds the text-to-speech parts for the member perks screen: a menu part, a jump part that
 * routes to the member or offers part, and those two content parts. Each part's Refresh clears and
 * rebuilds its spoken texts from MemberPerksLogic, so the IsPerks and IsPromo flags decide which
 * options are announced. AddBaseEvents attaches the key mappings on each refresh: 0 and Enter
 * cancel, 1 and 2 run the perks or promo command and skip to the matching part, and 3 and 4 run
 * model commands.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Common;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers;

public class MemberPerksTTSController : BaseTTSController<MemberPerksTTSController, MemberPerksLogic>
{
    /// <summary>
    /// Parts are added in this order; the menu has sequence 0, while the jump, member and offers
    /// parts all have sequence 1.
    /// </summary>
    public static void AddSpeechParts(ISpeechControl speechControl, MemberPerksLogic logic)
    {
        AddSpeechPartForPerks(speechControl, logic);
        AddJumpToCurrentPerksSection(speechControl, logic);
        AddSpeechPartPerksMember(speechControl, logic);
        AddSpeechPartPerksPromo(speechControl, logic);
    }

    /// <summary>
    /// Attaches key handlers to one part. Keys 0 and Enter are always mapped; keys 1, 3 and 4 only
    /// when IsPerks is true, and key 2 only when IsPromo is true.
    /// </summary>
    private static void AddBaseEvents(ISpeechPart speechPart, MemberPerksLogic logic)
    {
        speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
        {
            KeyCode = "0",
            Action = (Action)(() => logic.CancelButtonCommand_Execute())
        });
        speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
        {
            KeyCode = "ENTER",
            Action = (Action)(() => logic.CancelButtonCommand_Execute())
        });
        if (logic.IsPerks)
        {
            speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
            {
                // Besides running the command, the key tells the speech engine to skip to the part
                // named in Value.
                KeyCode = "1",
                Action = (Action)(() => logic.PerksButtonCommand_Execute()),
                Function = "TTSSkipToSpeechPart",
                Value = "PerksMember"
            });
        }
        if (logic.IsPromo)
        {
            speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
            {
                KeyCode = "2",
                Action = (Action)(() => logic.PromoButtonCommand_Execute()),
                Function = "TTSSkipToSpeechPart",
                Value = "PerksPromo"
            });
        }
        if (logic.IsPerks)
        {
            speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
            {
                KeyCode = "3",
                Action = (Action)(() =>
                {
                    // A missing command is ignored rather than executed.
                    System.Windows.Input.ICommand command = logic.Model.InfoButtonCommand;
                    if (command != null)
                        command.Execute((object)null);
                })
            });
        }
        // Key 4 is added only for perks members; the early return skips it otherwise.
        if (!logic.IsPerks)
            return;
        speechPart.Events.Add((ISpeechPartEvent)new MapKeyPressToAction()
        {
            KeyCode = "4",
            Action = (Action)(() =>
            {
                System.Windows.Input.ICommand command = logic.Model.HowPointsWorkButtonCommand;
                if (command != null)
                    command.Execute((object)null);
            })
        });
    }

    /// <summary>
    /// Has the same name as the menu part but no texts. On each refresh it sets a "Jump" expression
    /// whose success and failure targets are identical, so the result is fixed by the tab. For
    /// example, PerksSelected true gives PerksMember, and false gives PerksPromo.
    /// </summary>
    private static void AddJumpToCurrentPerksSection(ISpeechControl speechControl, MemberPerksLogic logic)
    {
        ISpeechPart speechPart = (ISpeechPart)new SpeechPart()
        {
            Sequence = 1,
            Name = "PerksMenu",
            StartPause = 500
        };
        speechPart.Refresh = (Action)(() =>
        {
            string str = logic.Model.PerksSelected ? "PerksMember" : "PerksPromo";
            speechPart.RegularExpression = (IRegularExpression)new RegularExpression()
            {
                Expression = "Jump",
                Value = "Jump",
                Success = str,
                Failure = str
            };
        });
        speechControl.SpeechParts.Add(speechPart);
    }

    /// <summary>
    /// The spoken options match the key mappings from AddBaseEvents, so an option is announced only
    /// when its key works.
    /// </summary>
    private static void AddSpeechPartForPerks(ISpeechControl speechControl, MemberPerksLogic logic)
    {
        ISpeechPart speechPart = (ISpeechPart) new SpeechPart()
        {
            Sequence = 0,
            Name = "PerksMenu",
            StartPause = 500
        };
        speechPart.Refresh = (Action) (() =>
        {
            speechPart.Clear();
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = "Welcome to My Brarito"
            });
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = "To exit My Brarito, and go back to the previous screen, press 0 or Enter."
            });
            AddBaseEvents(speechPart, logic);
            if (logic.IsPerks)
                speechPart.Texts.Add((ITextPart) new TextPart()
                {
                    Text = "To access Perks member information, press 1."
                });
            if (logic.IsPromo)
                speechPart.Texts.Add((ITextPart) new TextPart()
                {
                    Text = "To access Perks offer information, press 2."
                });
            if (logic.IsPerks)
                speechPart.Texts.Add((ITextPart) new TextPart()
                {
                    Text = "To get more information about your perks level, press 3."
                });
            if (!logic.IsPerks)
                return;
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = "To get more information about how points work, press 4."
            });
        });
        speechControl.SpeechParts.Add(speechPart);
    }

    /// <summary>
    /// The level title and bullet are formatted once, when the part is built, while points, rewards
    /// and expiry are read from the model on every refresh.
    /// </summary>
    private static void AddSpeechPartPerksMember(ISpeechControl speechControl, MemberPerksLogic logic)
    {
        MemberPerksModel Model = logic.Model;
        string perksTitle = string.Format("You are a {0}", (object)Model.PerksLevel);
        string perksBullet = string.Format(Model.PerksLevelMessage);
        ISpeechPart speechPart = (ISpeechPart) new SpeechPart()
        {
            Sequence = 1,
            Name = "PerksMember",
            StartPause = 500
        };
        speechPart.Refresh = (Action) (() =>
        {
            speechPart.Clear();
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = "You are viewing your perks."
            });
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = perksTitle
            });
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = perksBullet
            });
            AddBaseEvents(speechPart, logic);
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = string.Format("You have {0} points.", Model.SnapshotPoints)
            });
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = Model.EarnedRewardsMessage
            });
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                // Blank or whitespace-only expiry text is spoken as an empty string.
                Text = string.IsNullOrWhiteSpace(Model.SnapshotExpire) ? "" : Model.SnapshotExpire
            });
        });
        speechControl.SpeechParts.Add(speechPart);
    }

    /// <summary>
    /// The TTS service is fetched once, when the part is built, and is reused on each refresh.
    /// EndPause holds 5000 after the offers are read.
    /// </summary>
    private static void AddSpeechPartPerksPromo(ISpeechControl speechControl, MemberPerksLogic logic)
    {
        ITextToSpeechService ttsService = Brarito.Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
        ISpeechPart speechPart = (ISpeechPart)new SpeechPart()
        {
            Sequence = 1,
            Name = "PerksPromo",
            StartPause = 500,
            EndPause = 5000
        };
        speechPart.Refresh = (Action) (() =>
        {
            speechPart.Clear();
            speechPart.Texts.Add((ITextPart) new TextPart()
            {
                Text = "You are viewing your offers."
            });
            AddBaseEvents(speechPart, logic);
            MemberPerksModel Model = logic.Model;
            if (Model.ShowPromoListMessage)
                speechPart.Texts.Add((ITextPart) new TextPart()
                {
                    Text = Model.PromoListMessage
                });
            // An empty promo list gets a fixed message; otherwise StoredPromoListTTSFunctions
            // reads the list using the promo logic.
            if (Model.StoredPromoCodes.Count == 0)
            {
                speechPart.Texts.Add((ITextPart)new TextPart()
                {
                    Text = "Looking pretty empty in here. Keep an eye out for your next promo."
                });
            }
            else
                StoredPromoListTTSFunctions.AddPromoListTTS(logic.PromoLogic, ttsService, speechPart, Model);
        });
        speechControl.SpeechParts.Add(speechPart);
    }

    /// <summary>
    /// Holds the speech part names that the string literals above repeat.
    /// </summary>
    private class TTSConstants
    {
        public const string PerksMenu = "PerksMenu";
        public const string PerksMember = "PerksMember";
        public const string PerksPromo = "PerksPromo";
    }
}
