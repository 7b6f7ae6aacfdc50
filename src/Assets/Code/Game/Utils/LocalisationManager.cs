/*
 * Keeps each loaded language as a dictionary from tag to text, keyed by the symbol inside its XML
 * file, and resolves tags against the one chosen by SetLanguage. Text looks up a tag and runs
 * EvaluateString, which fills bracketed placeholders from the cache or by reflection on the
 * player, the game card or the game. ActionTag builds action tags; for results it finds the tag
 * whose numeric comparison holds for the cached playerTotal. Until a language is set, Text returns
 * an empty string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Reflection;

/// <summary>
/// This class manages the localisation dictionary, and also adds support for lots of extra features
/// like referring to generic strings inside localised text, evaluating expressions on languages etc
/// </summary>
public static class LocalisationManager 
{
    public enum EResultComp {NONE = 0,EQUALS,LESS_THAN,GREATER_THAN,LESS_THAN_OR_EQUAL,GREATER_THAN_OR_EQUAL,NOT_EQUAL}
    private static Dictionary<string, string> currentLanguage;
    public static string languageSymbol = "en";
    /// <summary>
    /// Keyed by the symbol read from each file rather than by the file name, so Initialise, which
    /// passes the same string to both calls, finds the language only if the two match.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

    public static void Initialise()
    {
        LoadLanguage(languageSymbol);
        SetLanguage(languageSymbol);
    }

    public static void LoadLanguage(string filename)
    {
        LanguageData languageData = XMLManager.LoadXMLData<LanguageData>(filename, "Data/Localisation/");
        Dictionary<string, string> data = new Dictionary<string, string>();
        
        foreach (Tag t in languageData.tags)
        {
            // Duplicate tags keep their first text and are logged; literal \n sequences become
            // real line breaks.
            if (!data.ContainsKey(t.name))
            {
                data[t.name] = t.text.Replace(@"\n", Environment.NewLine);
            }
            else
            {
                Debug.Log("Loc Error: Load - " + t.name);
            }
        }
        
        languages[languageData.symbol] = data;
    }

    public static void SetLanguage(string languageSymbol)
    {
        if (languages.ContainsKey(languageSymbol))
        {
            currentLanguage = languages[languageSymbol];
        }
        else
        {
            Debug.Log("Loc Error: Language - " + languageSymbol);
        }
    }

    public static string Text(string tag)
    {
        // Returns an empty string for an empty tag or when no language is set. A missing tag
        // returns visible error text inside bracket markup that EvaluateString's hex and '-' rule
        // keeps.
        if (string.IsNullOrEmpty(tag) || currentLanguage == null) return string.Empty; 
        else if (currentLanguage.ContainsKey(tag)) return EvaluateString(currentLanguage[tag]);
        
        return "[FF0000]Loc Error: Tag - " + tag + "[-]";
    }


    public static string ActionTag(EGameAction gameAction, EActionState actionState = EActionState.None, EResultComp resultComp = EResultComp.NONE)
    {
        string data = "Game_Action_" + gameAction.ToString();
        if (actionState != EActionState.None) data += "_" + actionState.ToString();
        // playerTotal must be cached as an integer for every call, even one without a comparison,
        // or int.Parse throws.
        int playerTotal = int.Parse(CacheManager.Get("playerTotal"));
        int maxTotal = 36;
        int minIterate = 0, maxIterate = 0, exclude = -1;
        // Each comparison scans i across the values for which the condition holds for playerTotal
        // and returns the first tag that exists, lowest i first. Example: playerTotal 10 with
        // LESS_THAN tries Result(<11) up to Result(<36), GREATER_THAN tries (>1) to (>9), and
        // NOT_EQUAL tries (!=1) to (!=36), skipping 10.
        if (actionState == EActionState.Result && resultComp != EResultComp.NONE)
        {
            string symbol = String.Empty;
            if (resultComp == EResultComp.EQUALS)
            {
                symbol = "=";
                minIterate = playerTotal;
                maxIterate = playerTotal;
            }
            else if (resultComp == EResultComp.LESS_THAN)
            {
                symbol = "<";
                minIterate = playerTotal + 1;
                maxIterate = maxTotal;
            }
            else if (resultComp == EResultComp.GREATER_THAN)
            {
                symbol = ">";
                minIterate = 1;
                maxIterate = playerTotal - 1;
            }
            else if (resultComp == EResultComp.LESS_THAN_OR_EQUAL)
            {
                symbol = "<=";
                minIterate = playerTotal;
                maxIterate = maxTotal;
            }
            else if (resultComp == EResultComp.GREATER_THAN_OR_EQUAL)
            {
                symbol = ">=";
                minIterate = 1;
                maxIterate = playerTotal;
            }
            else if (resultComp == EResultComp.NOT_EQUAL)
            {
                symbol = "!=";
                minIterate = 1;
                maxIterate = maxTotal;
                exclude = playerTotal;
            }

            for (int i = minIterate; i <= maxIterate; i++)
            {
                if (i == exclude) continue;

                string testSymbol = data + "(" + symbol + i + ")";
                if (currentLanguage.ContainsKey(testSymbol)) return EvaluateString(currentLanguage[testSymbol]);
            }

            return "Loc Error: Couldn't compare result";
        }
        else if (actionState == EActionState.Result || resultComp != EResultComp.NONE) return "Loc Error: Couldn't compare result";
            
        return LocalisationManager.Text(data);
    }

    // Evaluate sub tags
    public static string EvaluateString(string text)
    {
        // Text before the first '[' is kept unchanged; every later section must contain ']', or
        // Remove(-1) throws.
        string[] sections = text.Split('[');
        string evaluated = sections[0];

        if (sections.Length > 1)
        {
            int i = 0;
            foreach (string section in sections)
            {
                if (i > 0)
                {
                    // Truncate and evaluate
                    int end = section.IndexOf(']');
                    // Placeholders are split on '.': two parts read a value, one part is markup or
                    // a cached value. Only the type part is lowercased, so property names are
                    // case-sensitive.
                    string[] sub = section.Remove(end).Split('.');
                                        
                    if (sub.Length > 0)
                    {
                        string type = sub[0].ToLower();
                        if (sub.Length > 1)
                        {
                            string property = sub[1];
                            
                            Type t = null;
                            object objRef = null;
                            if (type == "player")
                            {
                                t = typeof(Player);
                                objRef = Player.current;
                            }
                            else if (type == "enemy")
                            {
                                // Uses the card's runtime type, so members of its concrete class
                                // can be found.
                                t = Game.current.GetGameCard().GetType();
                                objRef = Game.current.GetGameCard();
                            }
                            else if (type == "game")
                            {
                                t = typeof(Game);
                                objRef = Game.current;
                            }
                            else if (type == "cached")
                            {
                                evaluated += CacheManager.Get(property);
                            }
                            else
                            {
                               Debug.Log("Type " + type + " not found");
                            }

                            if (t != null)
                            {
                               // Looks for a public field first and then a property with that
                               // name.
                               FieldInfo field = t.GetField(property);
                               PropertyInfo propInfo = t.GetProperty(property);
               
                               if (field != null)
                               {
                                   object val = field.GetValue(objRef);
                                   evaluated += val.ToString();
                               }
                               else if (propInfo != null)
                               {
                                   object val = propInfo.GetValue(objRef, null);
                                   evaluated += val.ToString();
                               }
                               else
                               {
                                   // A missing member replaces everything built so far with the
                                   // error text instead of appending it.
                                   evaluated = "*** " +  t + " " + property + " does not exist ***";
                               }
                            }
                        }
                        else
                        {
                            // result is first cached from Game.current.currentResult, then read
                            // back by the cache lookup below.
                            if (type == "result") CacheManager.Set(type, Game.current.currentResult.ToString());

                            // A word made only of hex digits, or '-', goes back into brackets as
                            // markup; this includes ordinary words such as 'bad'. Any other single
                            // word is read from the cache.
                            if (OnlyHexInString(type) || type.Equals("-"))
                            {
                                evaluated += "[" + type + "]";
                            }
                            else
                            {
                                evaluated += CacheManager.Get(type);
                            }
                        }
                    }

                    // Remove(0, end) leaves ']' plus the following text, and Trim strips brackets
                    // from both ends, so "Hit [player.wounds] times" becomes "Hit " + wounds + "
                    // times".
                    evaluated += section.Remove(0, end).Trim(']');
                }
                i++;
            }
        }

        return evaluated;
    }

    private static bool OnlyHexInString(string test)
    {
        // Matches only strings made entirely of hex digits.
        return System.Text.RegularExpressions.Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
    }
}
