/*
 * Builds and reads length-prefixed binary packets with one static write buffer and one static read
 * position. A sender calls PutInit, then Put methods in field order, then PutSize to get the
 * finished bytes. A reader calls GetInit with a message and an offset, then Get methods in the
 * order the fields were written.
 */
using System;
using System.Text;
using System.Buffers.Binary;

namespace Netdll
{
	// 패킷: WORD 전체 길이(2바이트 포함) + WORD 패킷 번호 + 내용, little-endian
	// 문자열은 UTF-8 + 0, float 는 IEEE single. 버퍼 하나를 같이 쓰므로 한 스레드에서만 쓴다.
	public static class pNet
	{
		static byte[] m_PutBuf = new byte[65536];
		/// <summary>
		/// Starts at 2 because bytes 0 and 1 hold the length that PutSize writes.
		/// </summary>
		static int m_iPut = 2;
		static byte[] m_GetBuf = new byte[0];
		static int m_iGet = 0;

		public static void Init()
		{
			m_iPut = 2;
			m_GetBuf = new byte[0];
			m_iGet = 0;
		}

		//------------------------------ 쓰기
		public static void PutInit()
		{
			m_iPut = 2; // 길이 WORD 다음부터
		}

		public static void PutBYTE(byte v)
		{
			m_PutBuf[m_iPut++] = v;
		}

		public static void PutWORD(ushort v)
		{
			BinaryPrimitives.WriteUInt16LittleEndian(m_PutBuf.AsSpan(m_iPut), v);
			m_iPut += 2;
		}

		public static void Putint(int v)
		{
			BinaryPrimitives.WriteInt32LittleEndian(m_PutBuf.AsSpan(m_iPut), v);
			m_iPut += 4;
		}

		public static void Putint64(ulong v)
		{
			BinaryPrimitives.WriteUInt64LittleEndian(m_PutBuf.AsSpan(m_iPut), v);
			m_iPut += 8;
		}

		public static void PutFloat(float v)
		{
			BinaryPrimitives.WriteSingleLittleEndian(m_PutBuf.AsSpan(m_iPut), v);
			m_iPut += 4;
		}

		public static void PutStrcpy(string s)
		{
			// A null string goes out as an empty one: no bytes, only the 0 terminator.
			m_iPut += Encoding.UTF8.GetBytes(s ?? string.Empty, 0, (s ?? string.Empty).Length, m_PutBuf, m_iPut);
			m_PutBuf[m_iPut++] = 0;
		}

		// 길이를 앞에 적고 패킷 복사본을 돌려준다
		public static byte[] PutSize()
		{
			// The length counts the header too: PutWORD then PutBYTE leave m_iPut at 5, so 5 is
			// written at the front.
			BinaryPrimitives.WriteUInt16LittleEndian(m_PutBuf.AsSpan(0), (ushort)m_iPut);
			// The returned copy stays unchanged when the next PutInit reuses the buffer.
			byte[] ret = new byte[m_iPut];
			Buffer.BlockCopy(m_PutBuf, 0, ret, 0, m_iPut);
			return ret;
		}

		//------------------------------ 읽기
		public static void GetInit(byte[] buf, int offset)
		{
			m_GetBuf = buf;
			m_iGet = offset;
		}

		public static byte GetBYTE()
		{
			return m_GetBuf[m_iGet++];
		}

		public static ushort GetWORD()
		{
			ushort v = BinaryPrimitives.ReadUInt16LittleEndian(m_GetBuf.AsSpan(m_iGet));
			m_iGet += 2;
			return v;
		}

		public static int Getint()
		{
			int v = BinaryPrimitives.ReadInt32LittleEndian(m_GetBuf.AsSpan(m_iGet));
			m_iGet += 4;
			return v;
		}

		public static ulong Getint64()
		{
			ulong v = BinaryPrimitives.ReadUInt64LittleEndian(m_GetBuf.AsSpan(m_iGet));
			m_iGet += 8;
			return v;
		}

		public static float GetFloat()
		{
			float v = BinaryPrimitives.ReadSingleLittleEndian(m_GetBuf.AsSpan(m_iGet));
			m_iGet += 4;
			return v;
		}

		public static string GetString()
		{
			// With no 0 byte, the rest of the buffer becomes the string and the read position
			// moves past the end.
			int end = Array.IndexOf(m_GetBuf, (byte)0, m_iGet);
			if (end < 0)
			{
				end = m_GetBuf.Length;
			}
			string s = Encoding.UTF8.GetString(m_GetBuf, m_iGet, end - m_iGet);
			// Skips the terminator so the next field starts right after it.
			m_iGet = end + 1;
			return s;
		}

		public static void Getmemcpy(byte[] dst, int dstOffset, int count)
		{
			Buffer.BlockCopy(m_GetBuf, m_iGet, dst, dstOffset, count);
			m_iGet += count;
		}
	}
}
