/*
 * Flag bits choosing which transform components apply, with scale, skew and translation split per
 * axis plus one rotation bit. All is 0x7F, every named bit, and for example Scale | Rotation is
 * 0x07.
 */
using Editor.DesignSurface;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    [Flags]
    public enum TransformFlags
    {
        None = 0x00,

        ScaleX = 0x01,
        ScaleY = 0x02,
        Scale = ScaleX | ScaleY,

        Rotation = 0x04,

        SkewX = 0x08,
        SkewY = 0x10,
        Skew = SkewX | SkewY,

        TranslateX = 0x20,
        TranslateY = 0x40,
        Translate = TranslateX | TranslateY,

        All = Scale | Rotation | Skew | Translate
    }
}
