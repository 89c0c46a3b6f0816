/* 整数型のベクトル 座標扱い*/
struct IVec2
{
	 /// <summary>
	 /// An integer grid position.
	 /// </summary>
	 public int x;
	 public int y;
};

/* チップ情報 */
struct SChipInfo
{
	 public byte idx;
	 public ushort num;
};
