// Stand-ins for the web servers the game calls, in process: the game backend (users, their best
// scores, friends' scores, gifts), the mediation config and events, the End installations (bodies
// kept as sent, never decoded), the cross-promo ad list, demographics, the LTV analytics events and
// an image host. Each keeps what it is sent and answers from it; the users, gifts and installations
// outlive the app in one file of the data folder, as a real server's would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Servers
{
    public static class WebServers
    {
        /// <summary>Every request body each host received, in order.</summary>
        public static readonly Dictionary<string, List<string>> Received = new Dictionary<string, List<string>>();
        public static readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
        public static readonly Dictionary<string, string> Installations = new Dictionary<string, string>();
        /// <summary>The mediation config the server hands out; null answers 404.</summary>
        public static JObject MediationConfig = JObject.FromObject(new
        {
            mediation_id = "mediation-1",
            placements = new[] { "single_asticorn_reward_video", "double_asticorn_reward_video", "end_tuto_reward_video", "snail_after_multiple_fails", "death_interstitial" }
                .Select(p => new { placement_id = p, rule_id = "rule-" + p, advertisers = new[] { new { advertiser_id = "vungle", interstitial_timeout = 5f, rewarded_timeout = 5f } } })
        });
        /// <summary>The cross-promo ads on offer: {"ads":[...]} as the client reads it.</summary>
        public static JObject CrossPromoAds = new JObject { { "ads", new JArray() } };
        private static readonly Dictionary<string, HashSet<string>> giftedFriends = new Dictionary<string, HashSet<string>>();

        private static string StateFile { get { return Application.persistentDataPath + "/servers.json"; } }

        internal static void RegisterAll()
        {
            if (File.Exists(StateFile))
            {
                JObject state = JObject.Parse(File.ReadAllText(StateFile));
                foreach (var user in (JObject)state["users"]) Users[user.Key] = (JObject)user.Value;
                foreach (var installation in (JObject)state["installations"]) Installations[installation.Key] = (string)installation.Value;
                foreach (var gifted in (JObject)state["gifted"]) giftedFriends[gifted.Key] = new HashSet<string>(gifted.Value.Values<string>());
            }
            Register("api.game-backend.example", r => Saved(Backend(r)));
            Register("api.mediation-config.example", r => Json(MediationConfig));
            Register("ev.mediation-config.example", r => Json(new JObject { { "ok", true } }));
            Register("end-sdk.example", r => Saved(End(r)));
            Register("dev.end-sdk.example", r => Saved(End(r)));
            Register("ads-backend.example", r => Json(CrossPromoAds));
            Register("demographics.example", r => Json(new JObject { { "ok", true } }));
            Register("ltv.example", r => Json(new JObject { { "ok", true } }));
            // Pictures are a blank pixel; videos a blank file of a video's size (256 KB).
            Register("images.example", r => new WebResponse { Body = r.Path.EndsWith(".mp4") ? new byte[256 * 1024] : Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==") });
        }

        private static void Register(string host, Func<WebRequest, WebResponse> server)
        {
            Web.Register(host, r =>
            {
                List<string> list;
                if (!Received.TryGetValue(host, out list)) Received[host] = list = new List<string>();
                list.Add(r.Method + " " + r.Path + " " + r.BodyText);
                return server(r);
            });
        }

        /// <summary>Writes the state that outlives the app, after a request to a server that keeps some.</summary>
        private static WebResponse Saved(WebResponse response)
        {
            File.WriteAllText(StateFile, new JObject { { "users", JObject.FromObject(Users) }, { "installations", JObject.FromObject(Installations) }, { "gifted", JObject.FromObject(giftedFriends) } }.ToString());
            return response;
        }

        private static WebResponse Json(JToken body) { return body == null ? WebResponse.Text("", 404) : WebResponse.Text(body.ToString(Formatting.None)); }

        private static JObject UserOf(string id)
        {
            JObject user;
            if (!Users.TryGetValue(id, out user)) Users[id] = user = new JObject { { "id", id }, { "friend_ids", new JArray() }, { "universes", new JObject() } };
            return user;
        }

        private static JArray Universes(JObject user)
        {
            return new JArray(((JObject)user["universes"]).Properties().Select(p => p.Value));
        }

        /// <summary>/v1/user/{id}, /v1/user/score/{id}, /v1/user/friend_score/{id}, /v1/gift/{id}.</summary>
        private static WebResponse Backend(WebRequest r)
        {
            string[] parts = r.Path.Trim('/').Split('/');
            string id = parts.Last();
            if (parts.Length == 3 && parts[1] == "user" && r.Method == "POST")
            {
                JObject input = JObject.Parse(r.BodyText), user = UserOf(id);
                foreach (var field in input.Properties()) user[field.Name] = field.Value;
                return Json(new JObject { { "universes", Universes(user) } });
            }
            if (parts.Length == 4 && parts[2] == "score" && r.Method == "POST")
            {
                // A player's best is kept: a score whose progress is not higher leaves the kept one.
                JObject input = JObject.Parse(r.BodyText), universes = (JObject)UserOf(id)["universes"];
                JToken kept = universes[(string)input["universe_id"]];
                if (kept == null || (float)input["progress"] > (float)kept["progress"]) universes[(string)input["universe_id"]] = kept = input;
                return Json(kept);
            }
            if (parts.Length == 4 && parts[2] == "friend_score")
            {
                var friends = UserOf(id)["friend_ids"].Select(f => (string)f).Where(Users.ContainsKey)
                    .Select(f => new JObject { { "friend_id", f }, { "universes", new JArray(Universes(Users[f]).Select(u => new JObject { { "universe_id", u["universe_id"] }, { "progress", u["progress"] } })) } });
                return Json(new JObject { { "friend_scores", new JArray(friends) } });
            }
            if (parts.Length == 3 && parts[1] == "gift")
            {
                HashSet<string> gifted;
                if (!giftedFriends.TryGetValue(id, out gifted)) giftedFriends[id] = gifted = new HashSet<string>();
                var joined = UserOf(id)["friend_ids"].Select(f => (string)f).Where(f => Users.ContainsKey(f) && gifted.Add(f)).ToList();
                return Json(new JObject { { "new_friend_names", new JArray(joined.Select(f => (string)Users[f]["user_name"] ?? f)) }, { "nb_new_asticorns", joined.Count } });
            }
            return WebResponse.Text("not found", 404);
        }

        /// <summary>.../object/_Installation/create makes an installation; .../{id} updates it. Bodies are kept as sent.</summary>
        private static WebResponse End(WebRequest r)
        {
            string last = r.Path.Split('/').Last();
            string id = last == "create" ? Guid.NewGuid().ToString("N") : last;
            if (last != "create" && !Installations.ContainsKey(id)) return WebResponse.Text("unknown installation", 404);
            Installations[id] = r.BodyText;
            return Json(new JObject { { "id", id }, { "send_events", true } });
        }
    }
}
