using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services.Models;

namespace GalnoNia.Backend.Extensions;

/// <summary>
/// Converts between the catalogue product and the entry kept in the settings file.
/// </summary>
public static class ProductExtensions
{
    public static JsonProduct ToJsonProduct(this Product product, string folder)
    {
        // Only Id and folder are set here; every other field comes from UpdateInfo.
        var jsonProduct = new JsonProduct { Id = product.Id, PathToFolder = folder };
        jsonProduct.UpdateInfo(product);
        return jsonProduct;
    }

    public static Product ToProduct(this JsonProduct jsonProduct)
    {
        // A partial copy: fields not listed, such as DownloadLink and Image, keep their defaults.
        return new Product
        {
            Id = jsonProduct.Id,
            Name = jsonProduct.Name,
            TitleName = jsonProduct.TitleName,
            ProcessName = jsonProduct.ProcessName,
            ExecPath = jsonProduct.ExecPath,
            IsSupportedOnThePlatform = jsonProduct.IsSupportedOnThePlatform,
            IsVisible = jsonProduct.IsVisible
        };
    }
}
