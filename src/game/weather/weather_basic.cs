/*
 * Update groups for systems, and three weather presets by fog level.
 */
using UnityEngine;

public enum SystemGroup 
{ 
	Default = 0, 
	Engine, 
	Game 
}
public enum WeatherType
{
	ClearSky, 
	MediumFoggy, 
	VeryFoggy
}
