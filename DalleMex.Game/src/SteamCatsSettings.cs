/*
 * Settings asset, created from the Cats/Settings menu, holding a fight-test-build flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SteamCatsSettings", menuName = "Cats/Settings", order = 1)]
public class SteamCatsSettings : ScriptableObject
{
    public bool IsFightTestBuild;
}
