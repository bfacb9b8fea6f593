/*
 * Schedules three Android local notifications through a Java helper class, each carrying a text
 * obtained by running a key through the translate extension. They fire after 12 hours (43200 s), 3
 * days (259200 s) and 6 days (518400 s). The same text is passed as both string arguments, and the
 * Java class handle is disposed once all three calls are made.
 */
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
	private static string DailyAsticornAlertBodyWithoutEmoji = "daily_asticorn_alert_body_no_emoji";
	private static string JPlus3AlertBodyWithoutEmoji = "j_plus_3_alert_body_no_emoji";
	private static string JPlus6AlertBodyWithoutEmoji = "j_plus_6_alert_body_no_emoji";

	public void ScheduleApplicationLaunch(){
		AndroidJavaClass notifUtils = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.utils.LocalNotificationUtils");

		string dailyAsticornAlertBodyWithoutEmoji = DailyAsticornAlertBodyWithoutEmoji.translate();
		string jPlus3AlertBodyWithoutEmoji = JPlus3AlertBodyWithoutEmoji.translate();
		string jPlus6AlertBodyWithoutEmoji = JPlus6AlertBodyWithoutEmoji.translate();

		notifUtils.CallStatic("scheduleLocalMessageNotification", "daily-reward", dailyAsticornAlertBodyWithoutEmoji, dailyAsticornAlertBodyWithoutEmoji, 12*3600);
		notifUtils.CallStatic("scheduleLocalMessageNotification", "alert-day-3", jPlus3AlertBodyWithoutEmoji, jPlus3AlertBodyWithoutEmoji, 3*24*3600);
		notifUtils.CallStatic("scheduleLocalMessageNotification", "alert-day-6", jPlus6AlertBodyWithoutEmoji, jPlus6AlertBodyWithoutEmoji, 6*24*3600);
		notifUtils.Dispose();
	}
}
