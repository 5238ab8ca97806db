/*
 * Holds balance tuning factors as unparsed strings, read from a JsonObject by Deserialise and
 * consumed by CalculateWeight. Each Deserialise call replaces all four properties. Values gets an
 * entry only for SecondaryType members whose name appears as a key in the JSON, each holding that
 * key's v1 and v2 strings.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class BalancerInfo : IDeserialisable
{
    public string Damage { get; set; }

    public string Defense { get; set; }

    public Tuple<string, string> Target { get; set; }

    public Dictionary<SecondaryType, Tuple<string, string>> Values { get; set; }

    public void Deserialise(JsonObject json)
    {
        // Set Defaults
        this.Damage = "0";
        this.Defense = "0";
        // Target must exist before its A and B are assigned from the JSON below.
        this.Target = new Tuple<string, string>("0", "0");
        this.Values = new Dictionary<SecondaryType, Tuple<string, string>>();

        List<SecondaryType> SecondaryEffects = Utilities.GetValues<SecondaryType>();

        Damage = json["Damage"].String;
        Defense = json["Defense"].String;

        Target.A = json["Target"]["v1"].String;
        Target.B = json["Target"]["v2"].String;

        for (int i = 0; i < SecondaryEffects.Count; i++)
        {
            // The enum member's name is the exact JSON key looked up here.
            string ensure = SecondaryEffects[i].ToString();

            if (json.Contains(ensure))
            {
                Values.Add(SecondaryEffects[i], new Tuple<string, string>("0", "0"));
                Values[SecondaryEffects[i]].A = json[ensure]["v1"].String;
                Values[SecondaryEffects[i]].B = json[ensure]["v2"].String;
            }
        }
    }
}
