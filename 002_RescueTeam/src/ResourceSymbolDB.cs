/*
 * Asset holding resource-to-symbol pairs; Resources returns the serialized list itself, so changes
 * made through it alter the asset's list.
 */
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

[CreateAssetMenu(menuName = "ResourceSymbol", fileName = "ResourceSymbolDB")]
public class ResourceSymbolDB : ScriptableObject
{
    [SerializeField] private List<ResourceSymbol> _resources;

    public List<ResourceSymbol> Resources => _resources;
}
