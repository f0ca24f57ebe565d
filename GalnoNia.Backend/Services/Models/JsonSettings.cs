using System;
using System.Collections.Generic;
using GalnoNia.Backend.DataHolders;

namespace GalnoNia.Backend.Services.Models;

/// <summary>
/// Clone copies the list and the dictionary, but the JsonProduct items are shared with the source.
/// </summary>
public class JsonSettings : ICloneable
{
    public string? AppLanguage { get; set; }
    public Theme AppTheme { get; set; }
    /// <summary>
    /// Both collections start as null and must be set before Clone, which would throw on null.
    /// </summary>
    public List<JsonProduct> Products { get; set; } = null!;
    public Dictionary<int, int> CachedAccessTypes { get; set; } = null!;

    public object Clone()
    {
        return new JsonSettings
        {
            AppLanguage = AppLanguage,
            AppTheme = AppTheme,
            Products = new(Products),
            CachedAccessTypes = new(CachedAccessTypes)
        };
    }
}
