/*
 * Serializable pair of a lose trigger and the string key LoseWindow passes to LocalizationManager
 * for that trigger's message.
 */
using System;
using Belmera.Common.Triggers;
using UnityEngine;

[Serializable]
public class LoseTriggerKeys
{
    [SerializeField] private BaseTrigger _trigger;
    [SerializeField] private string _key;

    public BaseTrigger Trigger {get { return _trigger; }}

    public string Key { get { return _key; } }
}
