/*
 * Names seventeen languages as members of one enum.
 */
namespace Domain.Languages
{
    public enum Language
    {
        /// <summary>
        /// No values are set, so English is 0 and each later member is one higher.
        /// </summary>
        English,
        French,
        German,
        Bulgarian,
        Italian,
        Spanish,
        Swedish,
        Finnish,
        Dutch,
        Polish,
        Czech,
        Romanian,
        Turkish,
        Vietnamese,
        Russian,
        Chinese,
        Thai
    }
}
