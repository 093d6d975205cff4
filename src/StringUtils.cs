namespace Core {
	public static class StringUtils {
		// Despite the name, callers pass seconds: 75.4 reads "1:15"; with showHours, 3725 reads "1:02:05".
		public static string MillisecondsToTime(float seconds, bool showHours) {
			int s = (int)seconds;
			if(showHours)
				return string.Format("{0}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
			return string.Format("{0}:{1:00}", s / 60, s % 60);
		}
	}
}
