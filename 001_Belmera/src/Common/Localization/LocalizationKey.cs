/*
 * Marker attribute with no members or behaviour, derived from PropertyAttribute.
 */
using UnityEngine;

namespace Belmera.Common.Localization
{
    public class LocalizationKey : PropertyAttribute
    {
    }
}
