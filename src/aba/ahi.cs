/*
 * Serves a fixed set of 355 strings that are decoded on demand from one shared UTF-8 byte buffer,
 * cqb, and cached in the parallel array cqc. Each public accessor pairs one cache slot with one
 * fixed byte window. It either returns the slot's string or calls Load, which decodes the window,
 * writes the result into the slot and returns it. The windows lie end to end, each starting where
 * the previous one ends, and together they cover byte 0 to byte 4214. Both static arrays must be
 * assigned before any accessor runs. After a slot's first load, later calls return the cached
 * string without reading the buffer.
 */
using System.Security;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace aba
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    partial class ahi
    {
        /// <summary>
        /// Shared source bytes for every accessor, read only through Load. The last window starts
        /// at 4156 and is 58 bytes long, so the buffer must hold at least 4214 bytes. If it is
        /// shorter, Encoding.GetString throws ArgumentOutOfRangeException for any window that runs
        /// past its end, while windows wholly inside it still decode. Replacing the buffer after
        /// some slots are filled does not change the strings already cached in cqc.
        /// </summary>
        internal static byte[] cqb;

        /// <summary>
        /// Cache of decoded strings, one slot per accessor, indexed 0 to 354 in the order the
        /// accessors appear. A null slot means the string has not been decoded yet. The array needs
        /// at least 355 elements and must be assigned before the first accessor call. Otherwise the
        /// read throws NullReferenceException when the array is null, or IndexOutOfRangeException
        /// when it is too short. Setting a slot back to null makes the next call decode it again.
        /// </summary>
        internal static string[] cqc;

        /// <summary>
        /// Decodes length bytes of cqb, starting at offset, as UTF-8, records the result in slot
        /// index and returns it. This lets the caller's ?? expression yield the same string on the
        /// first call as on every later cached call. The length counts bytes, not characters. For
        /// example, a 7-byte window holding one three-byte character and four one-byte characters
        /// gives a five-character string.
        /// </summary>
        private static string Load(int index, int offset, int length)
        {
            // GetString replaces bytes that are not valid UTF-8 with the Unicode replacement
            // character instead of throwing. A window whose bounds cut through a multi-byte
            // character therefore still decodes, with the broken bytes showing up as replacement
            // characters at its edge. The offsets are absolute positions in cqb, so inserting or
            // lengthening one entry means shifting the offset of every accessor after it.
            string value = System.Text.Encoding.UTF8.GetString(cqb, offset, length);
            // Storing the result before returning is what turns later calls into a plain array
            // read. There is no lock. Two threads that find the same slot null can both decode and
            // both write. Because they decode the same bytes, each gets an equal string, though
            // not necessarily the instance that ends up in the slot.
            cqc[index] = value;
            return value;
        }

        public static string A()
        {
            // The ?? operator calls Load only while slot 0 is null, so bytes 0 to 60 are decoded
            // once and then served from the cache. This 61-byte window ends where slot 1's window
            // starts, at 61.
            return cqc[0] ?? Load(0, 0, 61);
        }

        public static string a()
        {
            // A zero-length window at offset 61. GetString reads no bytes and returns a non-null
            // string of length zero, so the slot is filled and later calls skip Load like any
            // other. Because this window is empty, the next accessor can also start at 61 without
            // sharing any byte.
            return cqc[1] ?? Load(1, 61, 0);
        }

        public static string B()
        {
            // Covers bytes 61 to 62. Adding its 2 bytes to 61 gives 63, the start of the next
            // accessor's window; every offset in this class follows from the one before it in the
            // same way.
            return cqc[2] ?? Load(2, 61, 2);
        }

        public static string b()
        {
            return cqc[3] ?? Load(3, 63, 2);
        }

        public static string C()
        {
            // Eight bytes from 65, so the window covers 65 to 72 and the following accessor begins
            // at 73.
            return cqc[4] ?? Load(4, 65, 8);
        }

        public static string c()
        {
            return cqc[5] ?? Load(5, 73, 5);
        }

        public static string D()
        {
            // A one-byte window at 78. The next accessor starts at 79.
            return cqc[6] ?? Load(6, 78, 1);
        }

        public static string d()
        {
            // 110 bytes from 79, ending at 188. The next window starts at 79 + 110 = 189.
            return cqc[7] ?? Load(7, 79, 110);
        }

        public static string E()
        {
            return cqc[8] ?? Load(8, 189, 13);
        }

        public static string e()
        {
            // 23 bytes from 202, ending at 224. The next window starts at 225.
            return cqc[9] ?? Load(9, 202, 23);
        }

        public static string F()
        {
            return cqc[10] ?? Load(10, 225, 57);
        }

        public static string f()
        {
            return cqc[11] ?? Load(11, 282, 6);
        }

        public static string G()
        {
            return cqc[12] ?? Load(12, 288, 7);
        }

        public static string g()
        {
            // 41 bytes from 295, so the following accessor starts at 336.
            return cqc[13] ?? Load(13, 295, 41);
        }

        public static string H()
        {
            return cqc[14] ?? Load(14, 336, 2);
        }

        public static string h()
        {
            // 80 bytes from 338 through 417. Because the slot keeps the decoded string, this
            // larger window costs one decode per reset rather than one per call.
            return cqc[15] ?? Load(15, 338, 80);
        }

        public static string I()
        {
            return cqc[16] ?? Load(16, 418, 10);
        }

        public static string i()
        {
            return cqc[17] ?? Load(17, 428, 17);
        }

        public static string J()
        {
            return cqc[18] ?? Load(18, 445, 13);
        }

        public static string j()
        {
            return cqc[19] ?? Load(19, 458, 10);
        }

        public static string K()
        {
            return cqc[20] ?? Load(20, 468, 12);
        }

        public static string k()
        {
            return cqc[21] ?? Load(21, 480, 6);
        }

        public static string L()
        {
            return cqc[22] ?? Load(22, 486, 8);
        }

        public static string l()
        {
            return cqc[23] ?? Load(23, 494, 13);
        }

        public static string M()
        {
            // 60 bytes from 507. Adding 60 gives 567, where the next window starts.
            return cqc[24] ?? Load(24, 507, 60);
        }

        public static string m()
        {
            return cqc[25] ?? Load(25, 567, 9);
        }

        public static string N()
        {
            // 15 bytes from 576 end at 590, so slot 27 starts at 591.
            return cqc[26] ?? Load(26, 576, 15);
        }

        public static string n()
        {
            return cqc[27] ?? Load(27, 591, 6);
        }

        public static string O()
        {
            return cqc[28] ?? Load(28, 597, 4);
        }

        public static string o()
        {
            return cqc[29] ?? Load(29, 601, 5);
        }

        public static string P()
        {
            return cqc[30] ?? Load(30, 606, 5);
        }

        public static string p()
        {
            return cqc[31] ?? Load(31, 611, 8);
        }

        public static string Q()
        {
            return cqc[32] ?? Load(32, 619, 3);
        }

        public static string q()
        {
            return cqc[33] ?? Load(33, 622, 8);
        }

        public static string R()
        {
            return cqc[34] ?? Load(34, 630, 13);
        }

        public static string r()
        {
            return cqc[35] ?? Load(35, 643, 10);
        }

        public static string S()
        {
            return cqc[36] ?? Load(36, 653, 3);
        }

        public static string s()
        {
            return cqc[37] ?? Load(37, 656, 14);
        }

        public static string T()
        {
            // 71 bytes from 670. The next accessor continues at 741 with 68 more bytes, so these
            // two neighbouring entries cover 670 to 808.
            return cqc[38] ?? Load(38, 670, 71);
        }

        public static string t()
        {
            return cqc[39] ?? Load(39, 741, 68);
        }

        public static string U()
        {
            return cqc[40] ?? Load(40, 809, 8);
        }

        public static string u()
        {
            // 19 bytes from 817. Together with slot 42's 26 bytes, this pair spans 817 to 861.
            return cqc[41] ?? Load(41, 817, 19);
        }

        public static string V()
        {
            return cqc[42] ?? Load(42, 836, 26);
        }

        public static string v()
        {
            return cqc[43] ?? Load(43, 862, 7);
        }

        public static string W()
        {
            return cqc[44] ?? Load(44, 869, 17);
        }

        public static string w()
        {
            return cqc[45] ?? Load(45, 886, 13);
        }

        public static string X()
        {
            return cqc[46] ?? Load(46, 899, 14);
        }

        public static string x()
        {
            // 34 bytes from 913 end at 946, so the next window begins at 947.
            return cqc[47] ?? Load(47, 913, 34);
        }

        public static string Y()
        {
            return cqc[48] ?? Load(48, 947, 7);
        }

        public static string y()
        {
            return cqc[49] ?? Load(49, 954, 8);
        }

        public static string Z()
        {
            return cqc[50] ?? Load(50, 962, 4);
        }

        public static string z()
        {
            // 20 bytes from 966, reaching 985. Slot 52 starts at 986.
            return cqc[51] ?? Load(51, 966, 20);
        }

        public static string aA()
        {
            // From here the accessors have two-letter names, but slots and offsets keep one
            // continuous sequence. Slot 52 is read from 986, directly after slot 51's window.
            return cqc[52] ?? Load(52, 986, 7);
        }

        public static string aa()
        {
            return cqc[53] ?? Load(53, 993, 4);
        }

        public static string aB()
        {
            return cqc[54] ?? Load(54, 997, 7);
        }

        public static string ab()
        {
            return cqc[55] ?? Load(55, 1004, 4);
        }

        public static string aC()
        {
            return cqc[56] ?? Load(56, 1008, 7);
        }

        public static string ac()
        {
            return cqc[57] ?? Load(57, 1015, 7);
        }

        public static string aD()
        {
            return cqc[58] ?? Load(58, 1022, 7);
        }

        public static string ad()
        {
            return cqc[59] ?? Load(59, 1029, 4);
        }

        public static string aE()
        {
            return cqc[60] ?? Load(60, 1033, 7);
        }

        public static string ae()
        {
            return cqc[61] ?? Load(61, 1040, 4);
        }

        public static string aF()
        {
            return cqc[62] ?? Load(62, 1044, 7);
        }

        public static string af()
        {
            return cqc[63] ?? Load(63, 1051, 6);
        }

        public static string aG()
        {
            return cqc[64] ?? Load(64, 1057, 7);
        }

        public static string ag()
        {
            return cqc[65] ?? Load(65, 1064, 3);
        }

        public static string aH()
        {
            // Like most slots from 52 to 71, this one uses a 7-byte window (at 1067) followed by a
            // 4-byte one (at 1074). A single changed length among these shifts every later start.
            return cqc[66] ?? Load(66, 1067, 7);
        }

        public static string ah()
        {
            return cqc[67] ?? Load(67, 1074, 4);
        }

        public static string aI()
        {
            return cqc[68] ?? Load(68, 1078, 7);
        }

        public static string ai()
        {
            return cqc[69] ?? Load(69, 1085, 4);
        }

        public static string aJ()
        {
            return cqc[70] ?? Load(70, 1089, 2);
        }

        public static string aj()
        {
            return cqc[71] ?? Load(71, 1091, 4);
        }

        public static string aK()
        {
            // 38 bytes from 1095, ending at 1132. The next slot's 21 bytes start at 1133.
            return cqc[72] ?? Load(72, 1095, 38);
        }

        public static string ak()
        {
            return cqc[73] ?? Load(73, 1133, 21);
        }

        public static string aL()
        {
            return cqc[74] ?? Load(74, 1154, 5);
        }

        public static string al()
        {
            return cqc[75] ?? Load(75, 1159, 8);
        }

        public static string aM()
        {
            return cqc[76] ?? Load(76, 1167, 10);
        }

        public static string am()
        {
            return cqc[77] ?? Load(77, 1177, 8);
        }

        public static string aN()
        {
            // A one-byte window at 1185, followed by windows of 2, 1 and 2 bytes. Slots 78 to 81
            // together span 1185 to 1190.
            return cqc[78] ?? Load(78, 1185, 1);
        }

        public static string an()
        {
            return cqc[79] ?? Load(79, 1186, 2);
        }

        public static string aO()
        {
            return cqc[80] ?? Load(80, 1188, 1);
        }

        public static string ao()
        {
            return cqc[81] ?? Load(81, 1189, 2);
        }

        public static string aP()
        {
            return cqc[82] ?? Load(82, 1191, 4);
        }

        public static string ap()
        {
            return cqc[83] ?? Load(83, 1195, 3);
        }

        public static string aQ()
        {
            return cqc[84] ?? Load(84, 1198, 5);
        }

        public static string aq()
        {
            return cqc[85] ?? Load(85, 1203, 7);
        }

        public static string aR()
        {
            return cqc[86] ?? Load(86, 1210, 7);
        }

        public static string ar()
        {
            return cqc[87] ?? Load(87, 1217, 3);
        }

        public static string aS()
        {
            return cqc[88] ?? Load(88, 1220, 3);
        }

        /// <summary>
        /// The name is prefixed with @ because as is a C# keyword. This changes nothing about slot
        /// 89 or its 8-byte window from 1223.
        /// </summary>
        public static string @as()
        {
            return cqc[89] ?? Load(89, 1223, 8);
        }

        public static string aT()
        {
            return cqc[90] ?? Load(90, 1231, 8);
        }

        public static string at()
        {
            return cqc[91] ?? Load(91, 1239, 7);
        }

        public static string aU()
        {
            return cqc[92] ?? Load(92, 1246, 7);
        }

        public static string au()
        {
            return cqc[93] ?? Load(93, 1253, 13);
        }

        public static string aV()
        {
            return cqc[94] ?? Load(94, 1266, 6);
        }

        public static string av()
        {
            return cqc[95] ?? Load(95, 1272, 2);
        }

        public static string aW()
        {
            // 26 bytes from 1274, ending at 1299.
            return cqc[96] ?? Load(96, 1274, 26);
        }

        public static string aw()
        {
            return cqc[97] ?? Load(97, 1300, 5);
        }

        public static string aX()
        {
            return cqc[98] ?? Load(98, 1305, 8);
        }

        public static string ax()
        {
            return cqc[99] ?? Load(99, 1313, 3);
        }

        public static string aY()
        {
            return cqc[100] ?? Load(100, 1316, 4);
        }

        public static string ay()
        {
            return cqc[101] ?? Load(101, 1320, 3);
        }

        public static string aZ()
        {
            return cqc[102] ?? Load(102, 1323, 19);
        }

        public static string az()
        {
            // A one-byte window at 1342. The next accessor continues at 1343.
            return cqc[103] ?? Load(103, 1342, 1);
        }


        public static string BA()
        {
            // Slot 104 begins exactly where slot 103 stopped, at 1343, with no gap in the buffer
            // between them.
            return cqc[104] ?? Load(104, 1343, 6);
        }

        public static string Ba()
        {
            return cqc[105] ?? Load(105, 1349, 3);
        }

        public static string BB()
        {
            return cqc[106] ?? Load(106, 1352, 3);
        }

        public static string Bb()
        {
            return cqc[107] ?? Load(107, 1355, 7);
        }

        public static string BC()
        {
            // 15 bytes from 1362, ending at 1376.
            return cqc[108] ?? Load(108, 1362, 15);
        }

        public static string Bc()
        {
            return cqc[109] ?? Load(109, 1377, 6);
        }

        public static string BD()
        {
            return cqc[110] ?? Load(110, 1383, 3);
        }

        public static string Bd()
        {
            return cqc[111] ?? Load(111, 1386, 7);
        }

        public static string BE()
        {
            return cqc[112] ?? Load(112, 1393, 7);
        }

        public static string Be()
        {
            return cqc[113] ?? Load(113, 1400, 8);
        }

        public static string BF()
        {
            return cqc[114] ?? Load(114, 1408, 4);
        }

        public static string Bf()
        {
            return cqc[115] ?? Load(115, 1412, 1);
        }

        public static string BG()
        {
            return cqc[116] ?? Load(116, 1413, 7);
        }

        public static string Bg()
        {
            return cqc[117] ?? Load(117, 1420, 8);
        }

        public static string BH()
        {
            return cqc[118] ?? Load(118, 1428, 5);
        }

        public static string Bh()
        {
            return cqc[119] ?? Load(119, 1433, 7);
        }

        public static string BI()
        {
            return cqc[120] ?? Load(120, 1440, 5);
        }

        public static string Bi()
        {
            return cqc[121] ?? Load(121, 1445, 4);
        }

        public static string BJ()
        {
            return cqc[122] ?? Load(122, 1449, 7);
        }

        public static string Bj()
        {
            return cqc[123] ?? Load(123, 1456, 4);
        }

        public static string BK()
        {
            return cqc[124] ?? Load(124, 1460, 5);
        }

        public static string Bk()
        {
            return cqc[125] ?? Load(125, 1465, 8);
        }

        public static string BL()
        {
            return cqc[126] ?? Load(126, 1473, 3);
        }

        public static string Bl()
        {
            return cqc[127] ?? Load(127, 1476, 5);
        }

        public static string BM()
        {
            return cqc[128] ?? Load(128, 1481, 5);
        }

        public static string Bm()
        {
            return cqc[129] ?? Load(129, 1486, 7);
        }

        public static string BN()
        {
            // 17 bytes from 1493. Since 1493 + 17 = 1510, slot 131 begins at 1510.
            return cqc[130] ?? Load(130, 1493, 17);
        }

        public static string Bn()
        {
            return cqc[131] ?? Load(131, 1510, 7);
        }

        public static string BO()
        {
            return cqc[132] ?? Load(132, 1517, 15);
        }

        public static string Bo()
        {
            // 14 bytes from 1532 through 1545.
            return cqc[133] ?? Load(133, 1532, 14);
        }

        public static string BP()
        {
            return cqc[134] ?? Load(134, 1546, 13);
        }

        public static string Bp()
        {
            return cqc[135] ?? Load(135, 1559, 4);
        }

        public static string BQ()
        {
            return cqc[136] ?? Load(136, 1563, 10);
        }

        public static string Bq()
        {
            return cqc[137] ?? Load(137, 1573, 10);
        }

        public static string BR()
        {
            return cqc[138] ?? Load(138, 1583, 1);
        }

        public static string Br()
        {
            return cqc[139] ?? Load(139, 1584, 3);
        }

        public static string BS()
        {
            return cqc[140] ?? Load(140, 1587, 3);
        }

        public static string Bs()
        {
            return cqc[141] ?? Load(141, 1590, 4);
        }

        public static string BT()
        {
            // 19 bytes from 1594, ending at 1612.
            return cqc[142] ?? Load(142, 1594, 19);
        }

        public static string Bt()
        {
            return cqc[143] ?? Load(143, 1613, 3);
        }

        /// <summary>
        /// Slots 144 to 147 each read 3 bytes, at 1616, 1619, 1622 and 1625. The run ends at 1627,
        /// and slot 148 starts at 1628.
        /// </summary>
        public static string BU()
        {
            return cqc[144] ?? Load(144, 1616, 3);
        }

        public static string Bu()
        {
            return cqc[145] ?? Load(145, 1619, 3);
        }

        public static string BV()
        {
            return cqc[146] ?? Load(146, 1622, 3);
        }

        public static string Bv()
        {
            return cqc[147] ?? Load(147, 1625, 3);
        }

        public static string BW()
        {
            return cqc[148] ?? Load(148, 1628, 7);
        }

        public static string Bw()
        {
            return cqc[149] ?? Load(149, 1635, 8);
        }

        public static string BX()
        {
            return cqc[150] ?? Load(150, 1643, 7);
        }

        public static string Bx()
        {
            return cqc[151] ?? Load(151, 1650, 8);
        }

        public static string BY()
        {
            return cqc[152] ?? Load(152, 1658, 4);
        }

        public static string By()
        {
            return cqc[153] ?? Load(153, 1662, 7);
        }

        public static string BZ()
        {
            return cqc[154] ?? Load(154, 1669, 7);
        }

        public static string Bz()
        {
            return cqc[155] ?? Load(155, 1676, 7);
        }

        public static string bA()
        {
            return cqc[156] ?? Load(156, 1683, 7);
        }

        public static string ba()
        {
            return cqc[157] ?? Load(157, 1690, 8);
        }

        public static string bB()
        {
            return cqc[158] ?? Load(158, 1698, 6);
        }

        public static string bb()
        {
            return cqc[159] ?? Load(159, 1704, 8);
        }

        public static string bC()
        {
            // One byte at 1712. Slot 161 starts at 1713.
            return cqc[160] ?? Load(160, 1712, 1);
        }

        public static string bc()
        {
            return cqc[161] ?? Load(161, 1713, 12);
        }

        public static string bD()
        {
            return cqc[162] ?? Load(162, 1725, 10);
        }

        public static string bd()
        {
            return cqc[163] ?? Load(163, 1735, 18);
        }

        public static string bE()
        {
            return cqc[164] ?? Load(164, 1753, 10);
        }

        public static string be()
        {
            return cqc[165] ?? Load(165, 1763, 8);
        }

        public static string bF()
        {
            return cqc[166] ?? Load(166, 1771, 9);
        }

        public static string bf()
        {
            return cqc[167] ?? Load(167, 1780, 11);
        }

        public static string bG()
        {
            return cqc[168] ?? Load(168, 1791, 4);
        }

        public static string bg()
        {
            // 30 bytes from 1795. Slot 170 begins at 1825.
            return cqc[169] ?? Load(169, 1795, 30);
        }

        public static string bH()
        {
            // 82 bytes from 1825 through 1906. The next window starts at 1907.
            return cqc[170] ?? Load(170, 1825, 82);
        }

        public static string bh()
        {
            return cqc[171] ?? Load(171, 1907, 38);
        }

        public static string bI()
        {
            return cqc[172] ?? Load(172, 1945, 33);
        }

        public static string bi()
        {
            return cqc[173] ?? Load(173, 1978, 17);
        }

        public static string bJ()
        {
            return cqc[174] ?? Load(174, 1995, 9);
        }

        public static string bj()
        {
            return cqc[175] ?? Load(175, 2004, 30);
        }

        public static string bK()
        {
            return cqc[176] ?? Load(176, 2034, 4);
        }

        public static string bk()
        {
            // 32 bytes from 2038 end at 2069. Slot 178 begins at 2070.
            return cqc[177] ?? Load(177, 2038, 32);
        }

        public static string bL()
        {
            return cqc[178] ?? Load(178, 2070, 11);
        }

        public static string bl()
        {
            return cqc[179] ?? Load(179, 2081, 9);
        }

        public static string bM()
        {
            return cqc[180] ?? Load(180, 2090, 20);
        }

        public static string bm()
        {
            return cqc[181] ?? Load(181, 2110, 17);
        }

        public static string bN()
        {
            return cqc[182] ?? Load(182, 2127, 7);
        }

        public static string bn()
        {
            return cqc[183] ?? Load(183, 2134, 13);
        }

        public static string bO()
        {
            return cqc[184] ?? Load(184, 2147, 28);
        }

        public static string bo()
        {
            return cqc[185] ?? Load(185, 2175, 8);
        }

        public static string bP()
        {
            return cqc[186] ?? Load(186, 2183, 12);
        }

        public static string bp()
        {
            return cqc[187] ?? Load(187, 2195, 10);
        }

        public static string bQ()
        {
            return cqc[188] ?? Load(188, 2205, 17);
        }

        public static string bq()
        {
            return cqc[189] ?? Load(189, 2222, 14);
        }

        public static string bR()
        {
            return cqc[190] ?? Load(190, 2236, 18);
        }

        public static string br()
        {
            return cqc[191] ?? Load(191, 2254, 6);
        }

        public static string bS()
        {
            return cqc[192] ?? Load(192, 2260, 10);
        }

        public static string bs()
        {
            return cqc[193] ?? Load(193, 2270, 16);
        }

        public static string bT()
        {
            return cqc[194] ?? Load(194, 2286, 7);
        }

        public static string bt()
        {
            return cqc[195] ?? Load(195, 2293, 21);
        }

        public static string bU()
        {
            return cqc[196] ?? Load(196, 2314, 12);
        }

        public static string bu()
        {
            return cqc[197] ?? Load(197, 2326, 7);
        }

        public static string bV()
        {
            return cqc[198] ?? Load(198, 2333, 16);
        }

        public static string bv()
        {
            return cqc[199] ?? Load(199, 2349, 5);
        }

        public static string bW()
        {
            return cqc[200] ?? Load(200, 2354, 13);
        }

        public static string bw()
        {
            return cqc[201] ?? Load(201, 2367, 5);
        }

        public static string bX()
        {
            // 29 bytes from 2372, ending at 2400.
            return cqc[202] ?? Load(202, 2372, 29);
        }

        public static string bx()
        {
            return cqc[203] ?? Load(203, 2401, 5);
        }

        public static string bY()
        {
            return cqc[204] ?? Load(204, 2406, 13);
        }

        public static string by()
        {
            // 15 bytes from 2419, reaching 2433.
            return cqc[205] ?? Load(205, 2419, 15);
        }

        public static string bZ()
        {
            return cqc[206] ?? Load(206, 2434, 18);
        }

        public static string bz()
        {
            return cqc[207] ?? Load(207, 2452, 10);
        }

        public static string CA()
        {
            return cqc[208] ?? Load(208, 2462, 8);
        }

        public static string Ca()
        {
            return cqc[209] ?? Load(209, 2470, 6);
        }

        public static string CB()
        {
            return cqc[210] ?? Load(210, 2476, 8);
        }

        public static string Cb()
        {
            return cqc[211] ?? Load(211, 2484, 4);
        }

        public static string CC()
        {
            // 41 bytes from 2488. The following slot starts at 2529.
            return cqc[212] ?? Load(212, 2488, 41);
        }

        public static string Cc()
        {
            return cqc[213] ?? Load(213, 2529, 7);
        }

        public static string CD()
        {
            return cqc[214] ?? Load(214, 2536, 7);
        }

        public static string Cd()
        {
            return cqc[215] ?? Load(215, 2543, 7);
        }

        public static string CE()
        {
            // 42 bytes from 2550, ending at 2591.
            return cqc[216] ?? Load(216, 2550, 42);
        }

        public static string Ce()
        {
            return cqc[217] ?? Load(217, 2592, 12);
        }

        public static string CF()
        {
            return cqc[218] ?? Load(218, 2604, 7);
        }

        public static string Cf()
        {
            return cqc[219] ?? Load(219, 2611, 20);
        }

        public static string CG()
        {
            return cqc[220] ?? Load(220, 2631, 16);
        }

        public static string Cg()
        {
            // 29 bytes from 2647, so the next window starts at 2676.
            return cqc[221] ?? Load(221, 2647, 29);
        }

        public static string CH()
        {
            return cqc[222] ?? Load(222, 2676, 7);
        }

        public static string Ch()
        {
            return cqc[223] ?? Load(223, 2683, 2);
        }

        public static string CI()
        {
            return cqc[224] ?? Load(224, 2685, 2);
        }

        public static string Ci()
        {
            return cqc[225] ?? Load(225, 2687, 7);
        }

        public static string CJ()
        {
            return cqc[226] ?? Load(226, 2694, 8);
        }

        public static string Cj()
        {
            return cqc[227] ?? Load(227, 2702, 4);
        }

        public static string CK()
        {
            return cqc[228] ?? Load(228, 2706, 6);
        }

        public static string Ck()
        {
            return cqc[229] ?? Load(229, 2712, 7);
        }

        public static string CL()
        {
            return cqc[230] ?? Load(230, 2719, 6);
        }

        public static string Cl()
        {
            return cqc[231] ?? Load(231, 2725, 5);
        }

        public static string CM()
        {
            return cqc[232] ?? Load(232, 2730, 4);
        }

        public static string Cm()
        {
            return cqc[233] ?? Load(233, 2734, 7);
        }

        public static string CN()
        {
            return cqc[234] ?? Load(234, 2741, 7);
        }

        public static string Cn()
        {
            return cqc[235] ?? Load(235, 2748, 3);
        }

        public static string CO()
        {
            return cqc[236] ?? Load(236, 2751, 3);
        }

        public static string Co()
        {
            return cqc[237] ?? Load(237, 2754, 4);
        }

        public static string CP()
        {
            // Slots 238 through 251 all use 7-byte windows, covering 2758 up to 2855, so each
            // start is the previous start plus 7. Slot 252 picks up at 2856.
            return cqc[238] ?? Load(238, 2758, 7);
        }

        public static string Cp()
        {
            return cqc[239] ?? Load(239, 2765, 7);
        }

        public static string CQ()
        {
            return cqc[240] ?? Load(240, 2772, 7);
        }

        public static string Cq()
        {
            return cqc[241] ?? Load(241, 2779, 7);
        }

        public static string CR()
        {
            return cqc[242] ?? Load(242, 2786, 7);
        }

        public static string Cr()
        {
            return cqc[243] ?? Load(243, 2793, 7);
        }
        public static string CS()
        {
            return cqc[244] ?? Load(244, 2800, 7);
        }

        public static string Cs()
        {
            return cqc[245] ?? Load(245, 2807, 7);
        }

        public static string CT()
        {
            return cqc[246] ?? Load(246, 2814, 7);
        }

        public static string Ct()
        {
            return cqc[247] ?? Load(247, 2821, 7);
        }

        public static string CU()
        {
            return cqc[248] ?? Load(248, 2828, 7);
        }

        public static string Cu()
        {
            return cqc[249] ?? Load(249, 2835, 7);
        }

        public static string CV()
        {
            return cqc[250] ?? Load(250, 2842, 7);
        }

        public static string Cv()
        {
            return cqc[251] ?? Load(251, 2849, 7);
        }

        public static string CW()
        {
            return cqc[252] ?? Load(252, 2856, 4);
        }

        public static string Cw()
        {
            // One byte at 2860.
            return cqc[253] ?? Load(253, 2860, 1);
        }

        public static string CX()
        {
            return cqc[254] ?? Load(254, 2861, 3);
        }

        public static string Cx()
        {
            return cqc[255] ?? Load(255, 2864, 3);
        }

        public static string CY()
        {
            // 10 bytes from 2867, ending at 2876.
            return cqc[256] ?? Load(256, 2867, 10);
        }

        public static string Cy()
        {
            return cqc[257] ?? Load(257, 2877, 3);
        }

        public static string CZ()
        {
            return cqc[258] ?? Load(258, 2880, 7);
        }

        public static string Cz()
        {
            return cqc[259] ?? Load(259, 2887, 5);
        }

        public static string cA()
        {
            return cqc[260] ?? Load(260, 2892, 4);
        }

        public static string ca()
        {
            return cqc[261] ?? Load(261, 2896, 7);
        }

        public static string cB()
        {
            return cqc[262] ?? Load(262, 2903, 7);
        }

        public static string cb()
        {
            return cqc[263] ?? Load(263, 2910, 7);
        }

        public static string cC()
        {
            return cqc[264] ?? Load(264, 2917, 7);
        }

        public static string cc()
        {
            return cqc[265] ?? Load(265, 2924, 7);
        }

        public static string cD()
        {
            return cqc[266] ?? Load(266, 2931, 7);
        }

        public static string cd()
        {
            // This 12-byte window at 2938 breaks the run of 7-byte windows. Slot 268 resumes them
            // at 2950 and they continue through slot 280.
            return cqc[267] ?? Load(267, 2938, 12);
        }

        public static string cE()
        {
            return cqc[268] ?? Load(268, 2950, 7);
        }

        public static string ce()
        {
            return cqc[269] ?? Load(269, 2957, 7);
        }

        public static string cF()
        {
            return cqc[270] ?? Load(270, 2964, 7);
        }

        public static string cf()
        {
            return cqc[271] ?? Load(271, 2971, 7);
        }

        public static string cG()
        {
            return cqc[272] ?? Load(272, 2978, 7);
        }

        public static string cg()
        {
            return cqc[273] ?? Load(273, 2985, 7);
        }

        public static string cH()
        {
            return cqc[274] ?? Load(274, 2992, 7);
        }

        public static string ch()
        {
            return cqc[275] ?? Load(275, 2999, 7);
        }

        public static string cI()
        {
            return cqc[276] ?? Load(276, 3006, 7);
        }

        public static string ci()
        {
            return cqc[277] ?? Load(277, 3013, 7);
        }

        public static string cJ()
        {
            return cqc[278] ?? Load(278, 3020, 7);
        }

        public static string cj()
        {
            return cqc[279] ?? Load(279, 3027, 7);
        }

        public static string cK()
        {
            return cqc[280] ?? Load(280, 3034, 7);
        }

        public static string ck()
        {
            return cqc[281] ?? Load(281, 3041, 4);
        }

        public static string cL()
        {
            return cqc[282] ?? Load(282, 3045, 3);
        }

        public static string cl()
        {
            return cqc[283] ?? Load(283, 3048, 1);
        }

        public static string cM()
        {
            return cqc[284] ?? Load(284, 3049, 3);
        }

        public static string cm()
        {
            // 24 bytes from 3052 end at 3075.
            return cqc[285] ?? Load(285, 3052, 24);
        }

        public static string cN()
        {
            return cqc[286] ?? Load(286, 3076, 17);
        }

        public static string cn()
        {
            return cqc[287] ?? Load(287, 3093, 4);
        }

        public static string cO()
        {
            return cqc[288] ?? Load(288, 3097, 9);
        }

        public static string co()
        {
            return cqc[289] ?? Load(289, 3106, 7);
        }

        public static string cP()
        {
            return cqc[290] ?? Load(290, 3113, 2);
        }

        public static string cp()
        {
            return cqc[291] ?? Load(291, 3115, 3);
        }

        public static string cQ()
        {
            return cqc[292] ?? Load(292, 3118, 6);
        }

        public static string cq()
        {
            return cqc[293] ?? Load(293, 3124, 4);
        }

        public static string cR()
        {
            return cqc[294] ?? Load(294, 3128, 9);
        }

        public static string cr()
        {
            // 37 bytes from 3137. The next four slots take 28, 28, 30 and 33 bytes, reaching 3292.
            return cqc[295] ?? Load(295, 3137, 37);
        }

        public static string cS()
        {
            return cqc[296] ?? Load(296, 3174, 28);
        }

        public static string cs()
        {
            return cqc[297] ?? Load(297, 3202, 28);
        }

        public static string cT()
        {
            return cqc[298] ?? Load(298, 3230, 30);
        }

        public static string ct()
        {
            return cqc[299] ?? Load(299, 3260, 33);
        }

        public static string cU()
        {
            return cqc[300] ?? Load(300, 3293, 7);
        }

        public static string cu()
        {
            return cqc[301] ?? Load(301, 3300, 4);
        }

        public static string cV()
        {
            // 10 bytes from 3304. Slot 303 starts at 3314.
            return cqc[302] ?? Load(302, 3304, 10);
        }

        public static string cv()
        {
            return cqc[303] ?? Load(303, 3314, 3);
        }

        public static string cW()
        {
            return cqc[304] ?? Load(304, 3317, 8);
        }

        public static string cw()
        {
            return cqc[305] ?? Load(305, 3325, 6);
        }

        public static string cX()
        {
            return cqc[306] ?? Load(306, 3331, 7);
        }

        public static string cx()
        {
            return cqc[307] ?? Load(307, 3338, 4);
        }

        public static string cY()
        {
            return cqc[308] ?? Load(308, 3342, 10);
        }

        public static string cy()
        {
            return cqc[309] ?? Load(309, 3352, 5);
        }

        public static string cZ()
        {
            return cqc[310] ?? Load(310, 3357, 9);
        }

        public static string cz()
        {
            // 14 bytes from 3366 end at 3379.
            return cqc[311] ?? Load(311, 3366, 14);
        }


        public static string DA()
        {
            // Slot 312 starts at 3380, immediately after slot 311's window.
            return cqc[312] ?? Load(312, 3380, 8);
        }

        public static string Da()
        {
            return cqc[313] ?? Load(313, 3388, 14);
        }

        public static string DB()
        {
            return cqc[314] ?? Load(314, 3402, 10);
        }

        public static string Db()
        {
            return cqc[315] ?? Load(315, 3412, 12);
        }

        public static string DC()
        {
            return cqc[316] ?? Load(316, 3424, 7);
        }

        public static string Dc()
        {
            return cqc[317] ?? Load(317, 3431, 8);
        }

        public static string DD()
        {
            return cqc[318] ?? Load(318, 3439, 10);
        }

        public static string Dd()
        {
            return cqc[319] ?? Load(319, 3449, 11);
        }

        public static string DE()
        {
            // 32 bytes from 3460, ending at 3491.
            return cqc[320] ?? Load(320, 3460, 32);
        }

        public static string De()
        {
            return cqc[321] ?? Load(321, 3492, 14);
        }

        public static string DF()
        {
            return cqc[322] ?? Load(322, 3506, 6);
        }

        public static string Df()
        {
            return cqc[323] ?? Load(323, 3512, 3);
        }

        public static string DG()
        {
            return cqc[324] ?? Load(324, 3515, 4);
        }

        public static string Dg()
        {
            return cqc[325] ?? Load(325, 3519, 6);
        }

        public static string DH()
        {
            return cqc[326] ?? Load(326, 3525, 7);
        }

        public static string Dh()
        {
            return cqc[327] ?? Load(327, 3532, 7);
        }

        public static string DI()
        {
            return cqc[328] ?? Load(328, 3539, 22);
        }

        public static string Di()
        {
            // 25 bytes from 3561, ending at 3585.
            return cqc[329] ?? Load(329, 3561, 25);
        }

        public static string DJ()
        {
            return cqc[330] ?? Load(330, 3586, 3);
        }

        public static string Dj()
        {
            return cqc[331] ?? Load(331, 3589, 6);
        }

        public static string DK()
        {
            return cqc[332] ?? Load(332, 3595, 19);
        }

        public static string Dk()
        {
            return cqc[333] ?? Load(333, 3614, 22);
        }

        public static string DL()
        {
            return cqc[334] ?? Load(334, 3636, 21);
        }

        public static string Dl()
        {
            return cqc[335] ?? Load(335, 3657, 24);
        }

        public static string DM()
        {
            // 25 bytes from 3681. Slot 337 begins at 3706.
            return cqc[336] ?? Load(336, 3681, 25);
        }

        public static string Dm()
        {
            return cqc[337] ?? Load(337, 3706, 7);
        }

        public static string DN()
        {
            return cqc[338] ?? Load(338, 3713, 9);
        }

        public static string Dn()
        {
            return cqc[339] ?? Load(339, 3722, 11);
        }

        public static string DO()
        {
            return cqc[340] ?? Load(340, 3733, 11);
        }

        public static string Do()
        {
            return cqc[341] ?? Load(341, 3744, 12);
        }

        public static string DP()
        {
            return cqc[342] ?? Load(342, 3756, 11);
        }

        public static string Dp()
        {
            // 58 bytes from 3767. The next slot starts at 3825.
            return cqc[343] ?? Load(343, 3767, 58);
        }

        public static string DQ()
        {
            return cqc[344] ?? Load(344, 3825, 8);
        }

        public static string Dq()
        {
            // 48 bytes from 3833 through 3880.
            return cqc[345] ?? Load(345, 3833, 48);
        }

        public static string DR()
        {
            return cqc[346] ?? Load(346, 3881, 23);
        }

        public static string Dr()
        {
            // The longest window in the class: 116 bytes from 3904 through 4019. Slot 348
            // continues at 4020.
            return cqc[347] ?? Load(347, 3904, 116);
        }

        public static string DS()
        {
            // Slots 348 and 349 each take 27 bytes, at 4020 and 4047.
            return cqc[348] ?? Load(348, 4020, 27);
        }

        public static string Ds()
        {
            return cqc[349] ?? Load(349, 4047, 27);
        }

        public static string DT()
        {
            // 35 bytes from 4074, then 40 more for slot 351, together covering 4074 to 4148.
            return cqc[350] ?? Load(350, 4074, 35);
        }

        public static string Dt()
        {
            return cqc[351] ?? Load(351, 4109, 40);
        }

        public static string DU()
        {
            // 2 bytes at 4149.
            return cqc[352] ?? Load(352, 4149, 2);
        }

        public static string Du()
        {
            return cqc[353] ?? Load(353, 4151, 5);
        }

        public static string DV()
        {
            // The last slot, index 354, reads 58 bytes from 4156 to 4213. Its end, 4214, is the
            // minimum length for cqb, and its index makes 355 the minimum length for cqc. An entry
            // added after it would start at 4214 and would require both arrays to grow.
            return cqc[354] ?? Load(354, 4156, 58);
        }

    }
}

#pragma warning restore 1591
