/*
 * Names the Unity tag strings for the player and for enemies as constants.
 */
using UnityEngine;

[DefaultExecutionOrder(-10000)]
public class GlobalTags
{
    public const string PlayerTag = "Player";
    public const string EnemyTag = "Enemy";
}
