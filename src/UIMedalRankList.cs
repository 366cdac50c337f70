/*
 * Pooled scroll list of medal ranking rows, each shown by a UIMedalRankItem.
 */
using BPProtocol;
using Kakaogame.SDK;

public class UIMedalRankList : PooledScrollRect<UIMedalRankData, UIMedalRankItem>
{
}
