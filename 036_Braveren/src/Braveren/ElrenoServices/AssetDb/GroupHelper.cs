using System;

namespace Braveren.ElrenoServices.AssetDb
{
	/// <summary>
	/// Sorts dates into the groups the library shows: today, yesterday, a weekday of this week,
	/// earlier this month, a named month of this year, last year and older.
	/// </summary>
	internal static class GroupHelper
	{
		/// <summary>
		/// ThisWeek is followed by one slot for each DayOfWeek and NamedMonths by one for each month.
		/// </summary>
		public enum DateGroup
		{
			Today = 0,
			Yesterday = 1,
			ThisWeek = 2,
			EarlierThisMonth = 9,
			NamedMonths = 10,
			LastYear = 22,
			Older = 23,
		}

		public enum MonthNumber
		{
			January, February, March, April, May, June, July, August, September, October, November, December,
		}

		public static DateGroup GetDateGroup(DateTime date, DateTime now)
		{
			DateTime today = now.Date;
			DateTime day = date.Date;
			if (day >= today)
			{
				return DateGroup.Today;
			}
			if (day == today.AddDays(-1))
			{
				return DateGroup.Yesterday;
			}
			if (day > today.AddDays(-(int)today.DayOfWeek - 1))
			{
				return DateGroup.ThisWeek + (int)day.DayOfWeek;
			}
			if (day.Year == today.Year && day.Month == today.Month)
			{
				return DateGroup.EarlierThisMonth;
			}
			if (day.Year == today.Year)
			{
				return DateGroup.NamedMonths + (day.Month - 1);
			}
			if (day.Year == today.Year - 1)
			{
				return DateGroup.LastYear;
			}
			return DateGroup.Older;
		}
	}
}
