/*
 * Declares a callback that receives a changed property's name.
 */
using System;

namespace SeldaDex._0.PublicInc
{
    public delegate void NotifyPropertyChanged(String propertyName);
}
