/*
 * Reflection helpers for saveable objects. Copy makes a shallow copy through public fields.
 * SaveData writes a type header followed by name:value lines for fields marked with SaveAttribute.
 * LoadData parses such lines back into string, float and int fields with matching names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SaveDataBase
{
    public SaveDataBase()
    {
       
    }

    /// <summary>
    /// Builds an instance of the runtime type, allowing a non-public parameterless constructor,
    /// then copies the public fields. Reference-typed fields end up pointing at the same objects as
    /// the original, and properties are not copied.
    /// </summary>
    public virtual SaveDataBase Copy() {
        Type mytype = this.GetType();
        SaveDataBase copy = (SaveDataBase)Activator.CreateInstance(mytype, true);
        FieldInfo[] fields = mytype.GetFields();
        foreach (var info in fields) {
            info.SetValue(copy, info.GetValue(this));
        }
        return copy;
    }

    /// <summary>
    /// The output looks like "PlayerEquipment:\nuses:3\n". Only public fields carrying
    /// SaveAttribute are visited, and List-typed fields produce no line.
    /// </summary>
    public string SaveData(bool newChunk = false) {
		string data = this.GetType().ToString() + ":\n";

		FieldInfo[] fieldData = this.GetType().GetFields();

		//loop through fields in this script
		foreach(FieldInfo fi in fieldData) {
			//if field is saveable, store name and value of variable
			if (fi.GetCustomAttributes(typeof(SaveAttribute), true).Length>0) {
                Type t = fi.FieldType;

                //if is a list, go through list items
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                    // Get the generic type definition
                    Type[] arguments = t.GetGenericArguments();
                    if (arguments.Length > 0) {
                        Type type = arguments[0];
                    }
                }
                else {
                    // The value is turned into text by string concatenation, so null writes an
                    // empty value.
                    data += fi.Name + ":" + fi.GetValue(this) + '\n';
                }
			}
		}

        return data;
	}

	/// <summary>
	/// Searches both public and non-public instance fields. Lines whose name matches no field,
	/// including the type header and the empty trailing line, are skipped. Fields that are not
	/// string, float or int are ignored.
	/// </summary>
	public void LoadData(string data) {
		string[] dataList = data.Split('\n');

		Type type = this.GetType();

        //foreach line of data, find variable by name and set it
        foreach (string d in dataList) {
            // Splits only at the first colon, so "name:a:b" sets name to "a:b".
            string[] dList = d.Split (new char[] { ':' }, 2);

            FieldInfo fi = type.GetField (dList [0], BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            if (fi != null) {
                if (fi.FieldType == typeof(string)) {
                    fi.SetValue (this, dList [1]);
                }
                if (fi.FieldType == typeof(float)) {
                    fi.SetValue (this, float.Parse (dList [1]));
                }
                if (fi.FieldType == typeof(int)) {
                    fi.SetValue (this, int.Parse (dList [1]));
                }
            }
        }
	}
}
