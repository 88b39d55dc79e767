/*
 * Holds static app settings: Version returns androidVersion rather than version, and both URL
 * fields stay null until ReadData runs.
 */
using System;
using UnityEngine;

public class AppInfo
{
	static int version = 3;
	static int androidVersion = 3;
	public static int Version { get{ return androidVersion;} }

	public static string serverUrl;
	public static string parseappUrl;
	public static void ReadData(){
		
		serverUrl = "ws://game.example:1002/socket.io/?EIO=4&transport=websocket";
		parseappUrl = "app.example";
	}
}
