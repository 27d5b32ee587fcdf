/*
 * Declares serializable rows for the ranking, notice or gift, and inquiry lists; their string
 * fields start empty rather than null.
 */
using System;

// 랭킹 한 줄
[Serializable]
public class RANKING_INFO
{
	public int Num;
	public string NickName = string.Empty;
	public ulong Socre;
}

// 공지사항 / 선물함 한 줄
[Serializable]
public class NOTICE_INFO
{
	public int Num;
	public string Title = string.Empty;
	public string Time = string.Empty;
	public string Help = string.Empty;
	public int idx;
	public byte bType;
	public byte bTypeCount;
}

// 문의하기 한 줄
[Serializable]
public class NOTICE_INFO1
{
	public int Num;
	public string Title = string.Empty;
	public string Time = string.Empty;
	public string Help = string.Empty;
	public string RetHelp = string.Empty;
}
