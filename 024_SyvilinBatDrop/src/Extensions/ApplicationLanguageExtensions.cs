/*
 * Maps the stored application language onto the localization library's language: English becomes
 * EnUs, DeDe stays DeDe, and any other value throws ArgumentOutOfRangeException with a localized
 * message.
 */
using System;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Wpf.Localization;
using Language = Syvilin.Wpf.Localization.Language;

namespace Syvilin.Bat.Drop.Extensions;

public static class ApplicationLanguageExtensions
{
    public static Language Map(this ApplicationLanguage model)
    {
        return model switch
        {
            ApplicationLanguage.English=> Language.EnUs,
            ApplicationLanguage.DeDe => Language.DeDe,
            _ => throw new ArgumentOutOfRangeException(nameof(model), Properties.Resources.ExceptionLanguageOutOfRange),
        };
    }
}
