/*
 * Serializable pair linking a resource to the text symbol shown for it.
 */
using System;
using Belmera.Game.Resources;

[Serializable]
public class ResourceSymbol
{
    public Resource resource;
    public string symbol;
}
