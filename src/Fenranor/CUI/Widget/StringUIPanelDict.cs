/*
 * Concrete, non-generic string-to-UIPanel dictionary type that Unity can serialize; UIWindow
 * requires it as a component.
 */
using System;
using Fenranor.CUI.Views;
using Fenranor.Infrastructure.Collections.Dictionaries;

namespace Fenranor.CUI.Widget
{
    [Serializable]
    public class StringUIPanelDict : SerializableDictionary<string, UIPanel>
    {
    }
}
