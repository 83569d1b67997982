/*
 * Selects one safety message per week from a fixed, ordered list of 52 strings held by the
 * service. GetCurrentSafetyTip reads the local clock, converts it to a week number and uses that
 * number as a one-based position in the list, so the result depends only on the date and on where
 * each entry sits in the list. The list is filled when the instance is built and is never changed
 * afterwards, so calls may come in any order and from any number of callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Utility;

// ReSharper disable once CheckNamespace
namespace Brarito.Rental.Services
{
	/// <summary>
	/// Week numbering always uses a freshly built en-US calendar with the first-full-week rule, so
	/// the kiosk's own regional settings do not shift which tip appears. For example, week 1
	/// selects the cold-weather entry at position 0, and week 52 selects the healthy-snacks entry
	/// at position 51. The tip changes at local midnight going into Monday, so two calls made on
	/// either side of that moment return different strings. Each instance builds its own copy of
	/// the list.
	/// </summary>
	public class FieldMaintenanceService : IFieldMaintenanceService
	{
		/// <summary>
		/// Returns the tip for the current local week. The same tip is returned all week, changing
		/// on Mondays.
		/// </summary>
		public string GetCurrentSafetyTip()
		{      
      // GetWeekOfYear with FirstFullWeek gives 1 to 53, and days before the first full week
      // starting Monday count in the prior year's last week (52 or 53), so early January maps to a
      // late tip.
      int weekIndex = new CultureInfo("en-US").Calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
      // Week N picks tip N-1. The list has 52 entries, so week 53 falls past the end and gets the
      // last tip instead of throwing.
      return _safetyTips.ElementAtOrDefault(weekIndex - 1) ?? _safetyTips.Last();
		}

    /// <summary>
    /// Order matters: entry N-1 is shown in week N, so the seasonal tips (heat, deer, winter,
    /// holidays) line up with the time of year. Inserting or removing an entry shifts every later
    /// week.
    /// </summary>
    private readonly IList<string> _safetyTips = new List<string>
    {
      "Stay dry in cold weather. It prevents hypothermia.",
      "Be mindful of your surroundings at all times.  It keeps you safe and prevents trips and falls.",
      "Don't lift more than you can handle. Get someone to help you if the load is too heavy.",
      "Distracted Driving kills!  Just concentrate on driving and arrive safe.",
      "If you encounter rodents, insects, or animals at the kiosk, contact your Supervisor immediately.",
      "Don't rely on cameras and warning devices when backing - PHYSICALLY LOOK AROUND.", 
      "Lift with your legs, not your back.",
      "All your cleaning product safety info is available on The Screen in the Safety section (MSDSs).",
      "Don't twist your body when putting a load to the side. Move your feet instead.",
      "Speeding doesn't save time and increases injuries in accidents!  Slow down and drive safely.",
      "Watch for potholes and slippery surfaces when walking through the parking lot.",
      "Wear work gloves if edges are rough or sharp.",
      "Push your cart if it's a full, heavy load. Pulling it will cause back and shoulder injuries.",
      "Sleepy driving leads to accidents.  Sleepy working leads to injuries.  Make sure you are well rested.",
      "Use your doorstop at all times to prevent the kiosk door from flying open or closed.",
      "Follow the Rules of the Road and the 5 Keys when driving in parking lots.", 
      "Weather Rules the Day!  Check the weather to help you wear the right clothes and adjust your driving accordingly.",
      "Start your day with stretches to help prepare your body for work and avoid injuries.",
      "Seat Belts save lives and are REQUIRED by the Driver Safety Policy.",
      "The Key to Quality Work and Safety – Stay Focused on the Task At Hand.",
      "Lifting?  Bend your knees.  Keep your back straight.  Keep the object close to your body.",
      "Park Smart.  When possible, park away from other vehicles and use pull through spaces to avoid backing.",
      "Slips, Trips and Falls are Preventable.  Pay attention when walking.",
      "Keep valuables out of sight in vehicles. If they can't see anything worth stealing, they won't risk breaking in.",
      "Driving Key 1 - Aim High in Steering - Look ahead 15 seconds or more.",
      "Drinking and Driving doesn't mix.  Stay safe and use a designated driver.",
      "Avoid Heat Illnessed - Stay Cool.  Stay Hydrated. Wear light and loose Clothing.  Use sunscreen.",
      "Take time to care for yourself.  It will have a positive impact on all you do.",
      "Don’t TWIST like a pretzel when doing tasks.  Move your feet and avoid injuries.",
      "Driving Key 2 - Get the Big Picture - 4 second minimum following distance and scan your mirrors.",
      "PTO is meant to be taken.  When was your last extra day off?",
      "Are you eating healthy?  It boosts your immune system and keeps your bones and muscles strong.",
      "Hot weather care means taking breaks, finding shade and hydrating with lots of water.  Stay Safe!",
      "When your Drive- Just Drive.  When you Walk - Just Walk.  Stay Focused on the task at hand.",
      "Driving Key 3 - Keep Your Eyes Moving - Scan your area continuously to recognize and react to traffic.",
      "Make sure you take time for breaks and meals.  It will help you focus on your work.",
      "Seatbelt Positioning is Important - Lap belt under your stomach, snug against your hips.  Shoulder belt on your mid shoulder.", 
      "Is your car clean?  Inside and out?  Messy cars and dirty windows can make it hard to drive and work.", 
      "Wet leaves, Fog, Animals running amuck - all equal the same thing - SLOW DOWN and Use the 5 Keys.", 
      "Driving Key 4 - Leave Yourself An Out - Make sure you have a space cushion all around you.", 
      "It's Deer Time!  Slow down and use your brights at dawn and dusk.", 
      "Stretching is a great way to get you ready for your day.  Did you stretch this morning?", 
      "Pay attention to your surroundings.  Head Up, Eyes Moving and Ears Open.  It helps keeps you safe.", 
      "Did you know Multi Tasking is a Myth?  Your brain can only work on one thing at a time.  Stay focused for quality and safety.", 
      "Driving Key 5 - Make Sure They See You - Use your Signals and make eye contact with other drivers and pedestrians.", 
      "Stay Healthy!  Frequent handwashing and using hand sanitizer can help keep the flu and colds away.", 
      "A Complete Stop is required at Stop Signs and before turning Right on Red.  Your wheels must stop rolling.", 
      "Is your car ready for winter?  Make sure you take care of maintenance to avoid problems when traveling.", 
      "Are you dressed for winter success?  Wearing layers allows you to adjust for conditions.  Don't forget the hat and gloves!",
      "Holidays make parking lots crazy!  Take extra care when driving and walking.", 
      "Pay attention to walking surfaces in wet, rainy and snowy weather to avoid a fall.", 
      "Healthy eating helps you work better.  Pack some healthy snacks for your breaks.", 
    };
	}
}
