/*
 * Reads a push notification's data, looks for a nested payload under "p" and a kind number under
 * "k", and dispatches on that kind. Opening a URL is the only kind with an action: it opens the
 * link in "u" directly or, when a text message "m" is present, first asks through a popup. A
 * missing or wrongly typed key makes it return without doing anything.
 */
using System.Collections;
using UnityEngine;

namespace End.Notification
{
	public class NotificationHandler
	{
		internal enum PushKind {
			simple = 0,
			installApp = 1,
			openService = 2,
			openStore = 3,
			openURL = 4
		}

		public NotificationHandler()
		{
		}

        public void Handle(IDictionary notificationData)
        {
            if(!notificationData.Contains("p"))
                return;

            // A "p" value that is not an IDictionary, such as a plain string, gives null and stops
            // here.
            var payload = notificationData["p"] as IDictionary;
            if(payload == null)
                return;

            if(!payload.Contains("k"))
                return;

            // k is parsed from ToString(), so a number or a numeric string both work. A null or
            // non-numeric k returns quietly, and values outside 0–4 are ignored.
            int kind;
            if (payload["k"] == null || !int.TryParse(payload["k"].ToString(), out kind))
                return;

            switch (kind)
            {
                // Kinds 0 to 3 are recognized but take no action.
                case (int)PushKind.simple:
                {
                    break;
                }
                
                case (int)PushKind.installApp:
                {
                    break;
                }
                
                case (int)PushKind.openService:
                {
                    break;
                }
                
                case (int)PushKind.openStore:
                {
                    break;
                }
                
                case (int)PushKind.openURL:
                {
                    OpenURL(payload);
                    break;
                }
            }
        }

        /// <summary>
        /// With a string "m", opening waits for the user's Ok, and Cancel does nothing. A missing
        /// or non-string "m" opens the URL at once.
        /// </summary>
        void OpenURL(IDictionary payload)
        {
            if(!payload.Contains("u"))
                return;

            var url = payload["u"] as string;

            if(url == null)
                return;

            if(payload.Contains("m"))
            {
                var message = payload["m"] as string;
                if(message != null)
                {
                    MNPopup popup = new MNPopup("Info", message);
                    // The lambda captures url, so the later tap opens the same link.
                    popup.AddAction("Ok", ()=>
                    {
                        Application.OpenURL(url);
                    });
                    popup.AddAction("Cancel", ()=>
                    {
                    });
                    popup.Show();
                    return;
                }
            }

            Application.OpenURL(url);
        }

	}
}
