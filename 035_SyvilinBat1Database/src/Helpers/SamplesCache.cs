/*
 * Maps each ParentType value to the name of the id column that identifies a parent of that kind.
 * Any value outside the three cases throws.
 */
using System;

namespace Syvilin.Bat1.Database.Helpers
{
    public static class ParentTypeExtensions
    {
        public static string ResolveName(this ParentType type)
        {
            switch (type)
            {
                case ParentType.ScaleConfig:
                    return "ScaleConfigId";
                case ParentType.File:
                    return "FileId";
                case ParentType.ManualWeighing:
                    return "WeighingId";
            }

            // Only reached for a value with no case above, such as an integer cast to ParentType.
            throw new ArgumentOutOfRangeException();
        }
    }

    public enum ParentType
    {
        ScaleConfig,
        File,
        ManualWeighing,
    }
}
