/*
 * Observable text placed on an image. Every setter goes through SetProperty, so bound views are
 * notified of changes. Id is a new Guid for each instance and never changes. New items default to
 * font size 72 in Arial.
 */
using System;
using AlbeLix.ViewModels;

namespace EasyLineArt.Model.ImageProcessing;

public class TextOverlayItem : BaseViewModel
{
    private Guid _id = Guid.NewGuid();
    private string _text;
    private float _x;
    private float _y;
    private float _fontSize = 72f;
    private string _fontFamilyName = "Arial";

    public Guid Id => _id;

    public string Text { get => _text; set => SetProperty(ref _text, value); }
    public float X { get => _x; set => SetProperty(ref _x, value); }
    public float Y { get => _y; set => SetProperty(ref _y, value); }
    public string FontFamilyName { get => _fontFamilyName; set => SetProperty(ref _fontFamilyName, value); }
    public float FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }
}
