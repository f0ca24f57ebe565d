/*
 * Holds a programming language entry whose Image property notifies bound views when a bitmap is
 * set, while its link stays plain.
 */
using Avalonia.Media.Imaging;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm;
using Hypocrite.Core.Mvvm.Attributes;

namespace GalnoNia.Backend.Database.Models;

public class ProgrammingLanguage : BindableObject
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string ImageLink { get; set; }
    
    [Notify]
    public Bitmap Image
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }
};
