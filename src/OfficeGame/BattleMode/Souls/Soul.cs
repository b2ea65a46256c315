/*
 * Abstract ScriptableObject base for soul assets, marked with the Config attribute.
 */
using Code.Infrastructure.Generators;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Souls
{
    [Config("Configs/Soul", true, false)]
    public abstract class Soul : ScriptableObject
    {
    }
}
