/*
 * Enumerations naming the analysis tools and the kinds of dependency link between segments.
 */
namespace saezuri.NLP
{
    public enum TOOL
    {
        NONE = 0,
        MECAB = 1,
        CABOCHA = 2,
        JUMAN = 3,
        KNP = 4,
        YAHOO_MA = 5,
        YAHOO_DA = 6
    };

    public enum DependencyTYPE
    {
        OTHER = 0,
        DEPENDENCY = 1,
        PARATAXIS = 2,
        APPOSITION = 3
    }

}
