using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Extensions;
using GalnoNia.ViewModels;
using GalnoNia.ViewModels.DialogViewModels;
using GalnoNia.Views;
using Hypocrite.Localization;
using Prism.Services.Dialogs;
using Xunit;
using static GalnoNia.Tests.Settings.Harness;
using static GalnoNia.Tests.TestApp;

namespace GalnoNia.Tests.Activation;

/// <summary>
/// The Activation tab up to the licence check: the server stand-in refuses every licence request,
/// and nothing here may turn that into an activated product.
/// </summary>
public class ActivationTests
{
    [AvaloniaFact]
    public async Task ProductsLandInTabsByLicenceState()
    {
        await StartAsync();
        var (window, page) = ShowPage<ActivationPageViewModel>(new ActivationPageView());
        try
        {
            // The lists fill in after the page is shown, so reading ShownProducts before this wait
            // would see them empty.
            await Until(() => page.ShownProducts.Count > 0, "the activation lists");
            Assert.Equal(new[] { "GalnoNiaDemo" }, page.ShownProducts.Select(p => p.Name));

            page.SelectedTabIndex = 1;
            Assert.Equal(new[] { "GalnoNiaStudio" }, page.ShownProducts.Select(p => p.Name));
            Assert.False(page.IsAllActivatedVisible);
        }
        finally
        {
            // Closed in finally so a failed assertion does not leave this page open for the tests
            // that follow.
            window.Close();
            page.Dispose();
        }
    }

    [AvaloniaFact]
    public async Task SignedInKeyIsRefusedAndTheKeyDialogShowsItsError()
    {
        // Signed in, so activation opens the key dialog; the signed-out test below gets a message
        // instead.
        await RegisterAsync();
        var studio = await Studio();
        var page = Resolve<ActivationPageViewModel>();
        try
        {
            var dialog = await OpenDialog(() => page.ActivateAppCommand.Execute(studio));
            var key = ViewModelOf<EnterKeyDialogViewModel>(dialog);

            key.KeyText = "AAAA-BBBB-CCCC-DDDD";
            key.OKCommand.Execute(null);
            await Until(() => key.IsErrorVisible, "the key error notice");
            // A refused key leaves the dialog open with its error, and the licence check that
            // follows still reports the product as not activated.
            Assert.True(dialog.IsVisible);
            Assert.Equal(IsAppActivatedResult.NotActivated,
                await Resolve<IAppLicenseService>().IsAppActivated(studio, AppLicenseService.ACCESS_TYPE_NONE));

            key.CancelCommand.Execute(null);
            await Until(() => !dialog.IsVisible, "the key dialog to close");
        }
        finally
        {
            page.Dispose();
            // Signs out so the signed-in state does not carry into other tests.
            await LogOutAsync();
        }
    }

    [AvaloniaFact]
    public async Task SignedOutActivationShowsTheMessageInsteadOfTheKeyDialog()
    {
        await StartAsync();
        // Signs out even if an earlier test left an account signed in.
        await LogOutAsync();
        var studio = await Studio();
        var page = Resolve<ActivationPageViewModel>();
        try
        {
            var dialog = await OpenDialog(() => page.ActivateAppCommand.Execute(studio));
            var message = ViewModelOf<MessageDialogViewModel>(dialog);
            Assert.Equal(LocalizationManager.GetValue("ActivationPage.EnterAccount"), message.Title);
            Assert.Equal(DialogButtons.OK, message.Buttons);

            message.OKCommand.Execute(null);
            await Until(() => !dialog.IsVisible, "the message to close");
        }
        finally
        {
            page.Dispose();
        }
    }

    [AvaloniaFact]
    public async Task ChangedAccessTypeIsSavedAndTheListReloads()
    {
        await StartAsync();
        var settings = Resolve<ISettingsService>();
        var studio = await Studio();
        var accessTypes = await Resolve<IAccessTypeService>().ReadAccessTypesTaskAsync();
        // The cached access type is saved to the settings file, so it is kept here and restored in
        // finally.
        var kept = settings.GetCachedAccessTypeId(studio.Id);
        var (window, page) = ShowPage<ActivationPageViewModel>(new ActivationPageView());
        try
        {
            await Until(() => page.ShownProducts.Count > 0, "the activation lists");
            page.SelectedTabIndex = 1;

            // As the licence menu's item hands it over: the product with the chosen access type.
            page.ChangeAccessTypeCommand.Execute((studio, accessTypes[1]));

            Assert.Equal(accessTypes[1].Id, settings.GetCachedAccessTypeId(studio.Id));
            // The change switches back to tab 0 and reloads; the buttons stay disabled until the
            // reload ends.
            await Until(() => page.SelectedTabIndex == 0 && !page.DisableAllButtons, "the list to reload");
            Assert.Equal(new[] { "GalnoNiaDemo" }, page.ShownProducts.Select(p => p.Name));
        }
        finally
        {
            // Falls back to the first access type when the kept id is no longer in the list, then
            // saves so the file matches.
            settings.SetCachedAccessType(studio.Id, accessTypes.FirstOrDefault(x => x.Id == kept) ?? accessTypes[0]);
            settings.SaveSettings();
            window.Close();
            page.Dispose();
        }
    }

    [AvaloniaTheory]
    [InlineData(ButtonResult.OK)]
    [InlineData(ButtonResult.Cancel)]
    public async Task ParentManageDialogOpensWithTheEmptyClassAndCloses(ButtonResult button)
    {
        await StartAsync();
        var studio = await Studio();
        DialogResult<object> result = null;
        var dialog = await OpenDialog(() => Resolve<IDialogService>().ShowParentManageDialog(studio, null, "-1", r => result = r));
        var manage = ViewModelOf<ParentManageDialogViewModel>(dialog);

        // Waited for first, so the check on DisableAllButtons below reads the state after the view
        // has loaded.
        await Until(() => ((Control)dialog.Content!).IsLoaded, "the dialog to load");
        await Until(() => !manage.DisableAllButtons, "the refused class");
        Assert.Empty(manage.AvailableGroups);
        Assert.Empty(manage.ChildLicenses);
        Assert.False(manage.IsRealParent);

        (button == ButtonResult.OK ? manage.OKCommand : manage.CancelCommand).Execute(null);
        await Until(() => result != null, "the dialog to close");
        // Both buttons close the dialog, and the callback receives the result of the button that
        // was pressed.
        Assert.Equal(button, result.Result);
    }

    private static async Task<Product> Studio() =>
        (await Resolve<IAppService>().ReadAppsTaskAsync()).Single(p => p.Name == "GalnoNiaStudio");
}
