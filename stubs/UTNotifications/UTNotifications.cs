// Stand-in for UTNotifications: scheduled local notifications print "[notification] ..."; JSONNode hands parsing
// on to System.Text.Json.
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        public static Manager Instance { get; } = new Manager();

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            Engine.Print("[notification] " + triggerDateTime.ToString("yyyy-MM-dd") + " " + title + ": " + text + " (" + id + ")");
        }
    }

    public class JSONNode
    {
        private readonly JsonElement element;

        private JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(doc.RootElement.Clone());
            }
        }

        public JSONNode this[string key] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement v) ? new JSONNode(v) : null;

        public JSONNode this[int index] =>
            element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? new JSONNode(element[index]) : null;

        public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength()
            : element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;

        public string Value => element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();

        /// <summary>
        /// Only a JSON number that fits an int converts in this stub, while SimpleJSON-style nodes
        /// such as UTNotifications' also parse a number held as a string.
        /// </summary>
        public int AsInt => element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int i) ? i : 0;

        public override string ToString() => element.GetRawText();
    }
}
