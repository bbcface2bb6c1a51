/*
 * Twelve pay bands numbered from zero upward; each name gives its band's lower and upper bounds,
 * the last open-ended.
 */
namespace Syvetix.EEO
{
    public enum PayBand
    {
        Between0And19239,
        Between19240And24439,
        Between24440And30679,
        Between30680And38999,
        Between39000And49919,
        Between49920And62919,
        Between62920And80079,
        Between80080And101919,
        Between101820And128959,
        Between128960And163799,
        Between163800And207999,
        Between207800AndInfinity
    }
}
