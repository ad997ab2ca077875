/*
 * Static helpers that keep each value as a text file at Application.persistentDataPath + key. The
 * two are joined with no separator, so a key should begin with a slash.
 */
using UnityEngine;

public class Prefs : MonoBehaviour {

    public static void Save( string key, string text ) {
        System.IO.StreamWriter file = System.IO.File.CreateText( Application.persistentDataPath + key );
        file.WriteLine( text.ToString() ); 
        file.Close();
    }

    public static int Get( string key ) {
        // ReadAllText throws if the file is missing, so check Has first; a failed parse yields 0.
        string str = System.IO.File.ReadAllText( Application.persistentDataPath + key );
        int res;
        int.TryParse( str, out res );
        return res;
    }

    public static bool Has( string key ) {
        return System.IO.File.Exists( Application.persistentDataPath + key ); 
    }

    public static void Delete( string key ) {
        System.IO.File.Delete( Application.persistentDataPath + key );
    }

}
