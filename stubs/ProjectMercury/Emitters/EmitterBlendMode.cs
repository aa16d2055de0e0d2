// Stand-in for ProjectMercury's EmitterBlendMode (ProjectMercury.Emitters): how particles blend
// with what is behind them.
namespace ProjectMercury.Emitters
{
    public enum EmitterBlendMode
    {
        Alpha,
        Additive
    }
}
