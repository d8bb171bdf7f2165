namespace DalvoTra.DataGenerator.Functions
{
    /// <summary>
    /// Bit flags combine with OR; ALL = 31 is the OR of every kind.
    /// </summary>
    public enum Options { NONE = 0, LOW_CASE = 1, UPPER_CASE = 2, NUMERIC_VALUES = 4, SYMBOLS = 8, SPACE = 16, ALL = 31,
        // Names CxRandomFunctions tests the bits under: it takes bit 1 for upper and bit 2 for lower case.
        UPPER_CASE_LETTER = 1, LOWER_CASE_LETTER = 2, NUMBER = 4, SYMBOL = 8 }
    public enum RoundRules { STANDARD = 0, UP = 1, DOWN = 2 }
}
