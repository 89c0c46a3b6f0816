/*
 * Medal time limits in milliseconds, stored as one flat table of threshold triples, turned into a
 * None/Bronze/Silver/Gold rank. Each public method only picks a start index into g_TimeBuf and
 * hands it with the measured time to CalcRankCore, which compares against that index and the next
 * two entries. GetRank serves per-stage rows 0 to 99, and the three total-rank methods use the
 * rows that follow them.
 */
using UnityEngine;

/****************************************************************/
//メダル制限時間テーブル.
/****************************************************************/
class MedalTimeData
{
	//ランク.
	public enum eRank {
		None,
		Bronze,
		Silver,
		Gold,
		/// <summary>
		/// CalcRankCore never returns Max; the ranks it can return are the four above, in rising
		/// order.
		/// </summary>
		Max,
	}

	/// <summary>
	/// Flat table of 309 ints in triples, one triple per row: 100 stage rows (indices 0-299), two
	/// total rows (300-305) and one trial row (306-308). In each triple the first value is the
	/// limit for any medal, the second for silver, and the third for gold. Callers index it by
	/// row*3, so every row must stay exactly three values long.
	/// </summary>
	public static int[] g_TimeBuf = {
		//メダル制限時間テーブル.
		
		//01 56 フレ.
		56000, 47000, 38000,
		35000, 29000, 23000,
		//02 63.
		63000, 53000, 43000,
		73000, 61000, 49000,
		//03 56.
		56000, 47000, 38000,
		69000, 58000, 47000,
		//04 50.
		50000, 42000, 34000,
		62000, 52000, 42000,
		//05 63.
		63000, 53000, 43000,
		30000, 25000, 20000,
		//06 74.
		74000, 62000, 50000,
		69000, 58000, 47000,
		//07 68.
		68000, 57000, 46000,
		87000, 73000, 59000,
		//08 111.
		111000, 93000, 75000,
		73000, 61000, 49000,
		//09 73.
		73000, 61000, 49000,
		50000, 42000, 34000,
		49000, 41000, 33000,
		//10 81.
		81000, 68000, 55000,
		76000, 64000, 52000,
		//11 50.
		50000, 42000, 34000,
		80000, 67000, 54000,
		//12 50.
		50000, 42000, 34000,
		120000, 100000, 80000,
		44000, 37000, 30000,
		//13 80.
		80000, 67000, 54000,
		50000, 42000, 34000,
		//14 50.
		50000, 42000, 34000,
		62000, 52000, 42000,
		//15 93.
		93000, 78000, 63000,
		55000, 46000, 37000,
		82000, 69000, 56000,
		74000, 62000, 50000,
		68000, 57000, 46000,
		68000, 57000, 46000,
		75000, 63000, 51000,
		95000, 80000, 65000,
		//16 112.
		112000, 94000, 76000,
		100000, 84000, 68000,
		48000, 40000, 32000,
		62000, 52000, 42000,
		87000, 73000, 59000,
		67000, 56000, 45000,
		//17 153.
		153000, 129000, 105000,
		57000, 48000, 39000,
		76000, 64000, 52000,
		73000, 61000, 49000,
		62000, 52000, 42000,
		//18 111.
		111000, 93000, 75000,
		56000, 47000, 38000,
		42000, 35000, 28000,
		74000, 62000, 50000,
		86000, 72000, 58000,
		68000, 57000, 46000,
		//19 101.
		101000, 85000, 69000,
		67000, 56000, 45000,
		62000, 52000, 42000,
		68000, 57000, 46000,
		42000, 35000, 28000,
		74000, 62000, 50000,
		//20 137.
		137000, 115000, 93000,
		92000, 77000, 62000,
		76000, 64000, 52000,
		124000, 104000, 84000,
		106000, 89000, 72000,
		67000, 56000, 45000,
		55000, 46000, 37000,
		88000, 74000, 60000,
		100000, 84000, 68000,
		81000, 68000, 55000,
		43000, 36000, 29000,
		125000, 105000, 85000,
		67000, 56000, 45000,
		130000, 109000, 88000,
		61000, 51000, 41000,
		76000, 64000, 52000,
		56000, 47000, 38000,
		//21 61.
		61000, 51000, 41000,
		56000, 47000, 38000,
		81000, 68000, 55000,
		106000, 89000, 72000,
		94000, 79000, 64000,
		86000, 72000, 58000,
		88000, 74000, 60000,
		88000, 74000, 60000,
		68000, 57000, 46000,
		111000, 93000, 75000,
		138000, 116000, 94000,
		100000, 84000, 68000,
		43000, 36000, 29000,
		75000, 63000, 51000,
		86000, 72000, 58000,
		67000, 56000, 45000,
		168000, 141000, 114000,
		80000, 67000, 54000,
		68000, 57000, 46000,
		75000, 63000, 51000,
		69000, 58000, 47000,
		144000, 121000, 98000,

		//Extra.
		2400000, 2220000, 2040000,
		2700000, 2520000, 2340000,

		//Trial.
		320000, 270000, 220000,
	};

	//指定ｽﾃｰｼﾞｻﾑﾈｲﾙでのﾗﾝｸ取得.
	private static eRank CalcRankCore(int idx, int time_millisec)
	{
		// A time equal to a limit still earns that limit's rank, because only strictly greater
		// times fall through. With row 0 (56000, 47000, 38000), 50000 ms gives Bronze, 47000 gives
		// Silver and 38000 gives Gold.
		if(time_millisec > g_TimeBuf[idx+0]) return eRank.None;
		if(time_millisec > g_TimeBuf[idx+1]) return eRank.Bronze;
		if(time_millisec > g_TimeBuf[idx+2]) return eRank.Silver;
		return eRank.Gold;
	}

	//指定ｽﾃｰｼﾞｻﾑﾈｲﾙでのﾗﾝｸ取得.
	public static eRank GetRank(int stg_idx, int time_millisec)
	{
		// Rejects indices outside the 100 stage rows, so callers never read into the total or
		// trial rows.
		if(stg_idx < 0 || stg_idx >= 100)	return eRank.None;

		// Converts a stage row into a table offset, so stage 7 starts at index 21.
		int idx = stg_idx * 3;
		return CalcRankCore(idx, time_millisec);
	}

	//ﾉｰﾏﾙｿﾌﾄｽﾃｰｼﾞﾗﾝｸ取得.
	public static eRank GetTotalRankNormal(int time_millisec)
	{
		// Normal total uses the first row after the 100 stage rows (100 rows * 3 = 300).
		int idx = 300;//20*5*3
		return CalcRankCore(idx, time_millisec);
	}

	//ｴｷｽﾄﾗｿﾌﾄｽﾃｰｼﾞﾗﾝｸ取得.
	public static eRank GetTotalRankExtra(int time_millisec)
	{
		int idx = 300;//20*5*3
		// Extra total is the second row after the stage rows, three entries further on.
		idx += 3;
		return CalcRankCore(idx, time_millisec);
	}

	//ﾄﾗｲｱﾙｿﾌﾄｽﾃｰｼﾞﾗﾝｸ取得.
	public static eRank GetTotalRankTrial(int time_millisec)
	{
		int idx = 300;//20*5*3
		// Trial total skips both rows used by the Normal and Extra totals, landing on the last
		// triple at 306.
		idx += 6;	//Extra*2
		return CalcRankCore(idx, time_millisec);
	}

};
