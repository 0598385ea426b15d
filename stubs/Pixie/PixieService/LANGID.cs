// Stand-in for the licence library's language ids: the Windows language ids of the installed languages.
namespace Braveren.PixieService
{
    public enum LANGID
    {
        LANG_CHT = 1028,
        LANG_CZE = 1029,
        LANG_DAN = 1030,
        LANG_DEU = 1031,
        LANG_ELL = 1032,
        LANG_ENU = 1033,
        LANG_FIN = 1035,
        LANG_FRA = 1036,
        LANG_ITA = 1040,
        LANG_JPN = 1041,
        LANG_KOR = 1042,
        LANG_NLD = 1043,
        LANG_NOR = 1044,
        LANG_PLK = 1045,
        LANG_PTB = 1046,
        LANG_ROM = 1048,
        LANG_RUS = 1049,
        LANG_SVE = 1053,
        LANG_CHS = 2052,
        LANG_ESN = 3082
    }
}
