using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads and writes the game's text files (makeMapInfo.dat, mapInfo.dat) under
/// Application.persistentDataPath.
/// </summary>
public class FileReadWrite {

	/// <summary>
	/// Returns the file's lines, or null when there is no such file.
	/// </summary>
	public List<string> ReadStringFromFile( string fileName ) {
		string path = Path.Combine( Application.persistentDataPath, fileName );
		if( !File.Exists( path ) ) {
			return null;
		}
		return new List<string>( File.ReadAllLines( path ) );
	}

	public void WriteStringToFile( string str, string fileName, bool append ) {
		string path = Path.Combine( Application.persistentDataPath, fileName );
		if( append ) {
			File.AppendAllText( path, str );
		}
		else {
			File.WriteAllText( path, str );
		}
	}
}
