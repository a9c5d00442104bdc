/*
 * Builds a registry of scenarios and their scripts from XML, keyed by id. Parse reads each
 * scenario element with its script children and stores every scenario and every script in its own
 * dictionary. It links each script back to its scenario and returns the script ids it added, and
 * FindScript then looks up scripts by id across all scenarios.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using Bravonex.Helper;
using System;

namespace Bravonex.Class
{
    public class ScriptTable
    {
        public class Scenario
        {
            public string Id { get; internal set; }
            public Dictionary<string, Script> Scripts { get; internal set; }
        }

        public class Script
        {
            public string Id { get; internal set; }
            public Scenario Scenario { get; internal set; }
            public string Name { get; internal set; }
            public string Src { get; internal set; }
        }

        Dictionary<string, Scenario> scenarios;
        Dictionary<string, Script> scripts;

        public ScriptTable()
        {
            scenarios = new Dictionary<string, Scenario>();
            scripts = new Dictionary<string, Script>();
        }

        /// <summary>
        /// Ids must be unique across all Parse calls on one table, and a repeat throws, but entries
        /// registered before the throw stay stored. A scenario is added before its scripts are
        /// checked, and duplicate script ids inside one scenario already fail in ToDictionary.
        /// </summary>
        public List<string> Parse(XElement root)
        {
            var ss = from e in root.Elements("scenario")
                     select new Scenario {
                         Id = e.AttributeNNString("id"),
                         Scripts = (from e1 in e.Elements("script")
                                    select new Script {
                                        Id = e1.AttributeNNString("id"),
                                        Name = e1.AttributeString("name"),
                                        Src = e1.AttributeNNString("src"),
                                    }).ToDictionary(s => s.Id),
                     };
            foreach (var s in ss) {
                if (scenarios.ContainsKey(s.Id)) {
                    throw new Exception("ID:" + s.Id + " of the scenario is already defined.");
                }
                scenarios.Add(s.Id, s);
                foreach (var script in s.Scripts.Values) {
                    script.Scenario = s;
                    if (scripts.ContainsKey(script.Id)) {
                        throw new Exception("ID:" + script.Id + " of the script is already defined.");
                    }
                    scripts.Add(script.Id, script);
                }
            }
            // Enumerating ss again rebuilds the objects from the same XML, so only their ids are
            // read. For two scenarios holding scripts a, b and c, the result is [a, b, c] in
            // document order.
            return (from s in ss from script in s.Scripts.Values select script.Id).ToList();
        }
        public Script FindScript(string key)
        {
            // A null key throws here, while an unknown key yields null from TryGetValue.
            if (key == null) {
                throw new Exception("Key must not be null on fetching script.");
            }else {
                Script s;
                scripts.TryGetValue(key, out s);
                return s;
            }
        }
    }
}
