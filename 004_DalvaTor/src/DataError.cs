/*
 * Result codes take implicit values 0 to 4, so reordering members changes their numbers.
 */
using AudConfig;

namespace DalvaTor
{
    public enum DataError
    {
        eSuccess                , // = 0
        eEmptyName              , // = 1
        eExistSameName          , // = 2
        eExistRepeatedLine      , // = 3
        eSapMatchValueIsNull    , // = 4
    }
}
