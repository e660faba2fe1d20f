/*
 * Constants for the game name and version label. GAME ends in a space so the two can be joined
 * directly.
 */
using UnityEngine;

namespace meldenex
{
	class VERSION
	{
		public const string GAME = "Rocket Valley Tycoon ";
		public const string VER = "A 1.0f";
	}
}
