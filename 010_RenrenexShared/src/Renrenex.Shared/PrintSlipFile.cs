/*
 * One file or page placed on a print slip, with image and print sizes, rotation, position and
 * orientation flags held through DbDocument's GetProperty and SetProperty; Pages nests further
 * PrintSlipFile entries, so files can form a tree.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

public class PrintSlipFile : DbDocument
{
    /// <summary>
    /// A name of 4 characters or fewer, or over 150, fails with the same message.
    /// </summary>
    [ITFilterable]
    [Required]
    [StringLength(150, MinimumLength = 5, ErrorMessage = "Must have a file name")]
    public string Name { get => GetProperty<string>(); set => SetProperty(value); }
    public int SortOrder { get => GetProperty<int>(); set => SetProperty(value); }
    public int ImageWidth { get => GetProperty<int>(); set => SetProperty(value); }
    public int ImageHeight { get => GetProperty<int>(); set => SetProperty(value); }
    public int PrintWidth { get => GetProperty<int>(); set => SetProperty(value); }
    public int PrintHeight { get => GetProperty<int>(); set => SetProperty(value); }
    public int Rotation { get => GetProperty<int>(); set => SetProperty(value); }
    public int Position { get => GetProperty<int>(); set => SetProperty(value); }
    public bool Upsidedown { get => GetProperty<bool>(); set => SetProperty(value); }
    public bool ScaleToFit { get => GetProperty<bool>(); set => SetProperty(value); }
    public List<PrintSlipFile> Pages { get; set; } = new();
}
