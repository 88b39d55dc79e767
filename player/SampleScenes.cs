// The sample scenes: SocketTest (the socket test panels) and Sample2D.
using UnityEngine;
using static Build;

public static partial class Scenes
{
	static void RegisterSamples()
	{
	}
}
