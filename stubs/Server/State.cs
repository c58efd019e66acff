// Stand-in server: what it was given (content-server uids, device ids, Weibo tokens, follows, posts) kept in a state file across starts.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StandIn.Server
{
    partial class Site
    {
        class State
        {
            public Dictionary<string, string> Sessions { get; set; }
            public long LastUid { get; set; }
            public Dictionary<string, string> Dids { get; set; }
            public Dictionary<string, string> Tokens { get; set; } // token -> Weibo uid
            public Dictionary<string, List<string>> Follows { get; set; }
            public List<WStatus> Statuses { get; set; }
            public long LastStatus { get; set; }
            public Dictionary<string, string[]> Uploads { get; set; } // URL path -> [type, base64]
        }

        string statePath;
        static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

        // Without a path the state stays in memory; with one, it is read now and written after each change.
        public string StatePath
        {
            get => statePath;
            set
            {
                statePath = value;
                if (value == null || !File.Exists(value)) return;
                var s = JsonSerializer.Deserialize<State>(File.ReadAllText(value), Fields);
                lock (gate)
                {
                    foreach (var kv in s.Sessions) sessions[kv.Key] = kv.Value;
                    lastUid = s.LastUid;
                    foreach (var kv in s.Dids) dids[kv.Key] = kv.Value;
                    foreach (var kv in s.Tokens) tokens[kv.Key] = users.First(u => u.Uid == kv.Value);
                    foreach (var u in users) if (s.Follows.TryGetValue(u.Uid, out var f)) u.Follows = f.ToHashSet();
                    statuses.Clear();
                    statuses.AddRange(s.Statuses);
                    lastStatus = s.LastStatus;
                    foreach (var kv in s.Uploads) uploads[kv.Key] = (kv.Value[0], System.Convert.FromBase64String(kv.Value[1]));
                }
            }
        }

        // Called under gate after a change.
        void Save()
        {
            if (statePath == null) return;
            var s = new State
            {
                Sessions = sessions, LastUid = lastUid, Dids = dids, Tokens = tokens.ToDictionary(kv => kv.Key, kv => kv.Value.Uid),
                Follows = users.ToDictionary(u => u.Uid, u => u.Follows.ToList()), Statuses = statuses, LastStatus = lastStatus,
                Uploads = uploads.ToDictionary(kv => kv.Key, kv => new[] { kv.Value.Type, System.Convert.ToBase64String(kv.Value.Bytes) })
            };
            File.WriteAllText(statePath + ".tmp", JsonSerializer.Serialize(s, Fields));
            File.Move(statePath + ".tmp", statePath, true);
        }
    }
}
