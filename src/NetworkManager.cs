/*
 * Sends a dictionary to the game server: POST serializes it with MiniJSON, encrypts the JSON, puts
 * it in form field "c" and returns the WWW request without waiting, so callers must yield on it or
 * poll it.
 */
using System.Collections.Generic;

public class NetworkManager {
																// 네트워킹 매니저 
	string defaultUrl = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://203.0.113.10";					// 기본url
	
	public UnityEngine.WWW POST( string parameter, Dictionary<string, string> dicData ) {

		UnityEngine.Debug.Log( "[URL Address] " + defaultUrl + parameter );
		
		
		string json = MiniJSON.Json.Serialize( dicData );
		
		string encText = EncryptLibrary.Encrypt.EncryptText(json);
		
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
		form.AddField( "c", encText );

		UnityEngine.WWW www = new UnityEngine.WWW( defaultUrl + parameter , form.data );
		
		return www;
	}

}
