using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Services.Models;

public class JsonProduct
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? TitleName { get; set; }
    public string? ProcessName { get; set; }
    public string? ExecPath { get; set; }
    public string? PathToFolder { get; set; }
    public bool IsSupportedOnThePlatform { get; set; }
    public string? IsVisible { get; set; }

    /// <summary>
    /// Copies the displayed fields only. Id and PathToFolder keep their local values.
    /// </summary>
    public void UpdateInfo(Product product)
    {
        Name = product.Name;
        TitleName = product.TitleName;
        ProcessName = product.ProcessName;
        ExecPath = product.ExecPath;
        IsSupportedOnThePlatform = product.IsSupportedOnThePlatform;
        IsVisible = product.IsVisible;
    }
}
