/*
 * Empty PropertyAttribute with no members, serving only as a marker on fields.
 */
using UnityEngine;

namespace Belmera.Common.Localization
{
    public class LocalizationImageName : PropertyAttribute
    {
    }
}
