/*
 * Declares async log writes for opening an app, docs or advertising, and for downloading an
 * additional app.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface ISpyLogService
{
    Task WriteAppEnterLogTaskAsync(Product app);
    Task WriteDocsOpenLogTaskAsync(Documentation docs);
    Task WriteAdvertisingOpenLogTaskAsync(Advertising ad);
    Task WriteAdditionalAppDownloadLogTaskAsync(AdditionalApp app);
}
