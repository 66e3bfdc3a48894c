/*
 * Gives names to the scale's 16-bit Modbus register addresses, using ushort as the underlying type
 * so each member casts directly to a register number. Addresses are grouped by thousands:
 * configuration from 1, flock data from 1001, clock from 2001, weighing setup from 3001, results
 * from 4001 and calibration from 5001. In the first five groups, data registers sit low and
 * command registers sit at the group base plus 500: 500, 1500, 2500, 3500 and 4500. Several
 * members are second names for an existing value, so the enum has more names than distinct
 * addresses.
 */
namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
    /// <summary>
    /// A cast such as (ushort)RegistersV150.MBREG_FLOCK_LOAD yields 1500. Numbers between blocks,
    /// such as 49 to 499, have no member, so Enum.IsDefined returns false for them.
    /// </summary>
    public enum RegistersV150 : ushort
    {
        /// <summary>
        /// Configuration registers run contiguously from 1 to 48, so one block read starting at 1
        /// with a count of 48 covers all of them.
        /// </summary>
        MBREG_CONFIG_VERSION = 1,
        MBREG_CONFIG_BUILD = 2,
        MBREG_CONFIG_HWVERSION = 3,
        MBREG_CONFIG_LANGUAGE = 4,
        /// <summary>
        /// The identifier spans five consecutive registers, 5 to 9.
        /// </summary>
        MBREG_CONFIG_ID_0 = 5,
        MBREG_CONFIG_ID_1 = 6,
        MBREG_CONFIG_ID_2 = 7,
        MBREG_CONFIG_ID_3 = 8,
        MBREG_CONFIG_ID_4 = 9,
        /// <summary>
        /// Registers 10 to 24 hold WS_ prefixed settings inside the configuration block. They are
        /// separate addresses from the similarly named weighing registers at 3001 onward, not
        /// aliases of them.
        /// </summary>
        MBREG_CONFIG_WS_RUNNING = 10,
        MBREG_CONFIG_WS_WAITING = 11,
        MBREG_CONFIG_WS_USEFLOCK = 12,
        MBREG_CONFIG_WS_CURRENTFLOCK = 13,
        MBREG_CONFIG_WS_CURVEDAYSHIFT = 14,
        /// <summary>
        /// These five run hour, minute, day, month, year. This differs from the day-first order
        /// used at 2001, 3009 and 4002, so code that copies a date between blocks must map each
        /// field rather than copy the run in order.
        /// </summary>
        MBREG_CONFIG_WS_DATETIME_HOUR = 15,
        MBREG_CONFIG_WS_DATETIME_MIN = 16,
        MBREG_CONFIG_WS_DATETIME_DAY = 17,
        MBREG_CONFIG_WS_DATETIME_MONTH = 18,
        MBREG_CONFIG_WS_DATETIME_YEAR = 19,
        MBREG_CONFIG_WS_QW_USEBOTHGENDERS = 20,
        MBREG_CONFIG_WS_QW_INITIALWFEMALES = 21,
        MBREG_CONFIG_WS_QW_INITIALWMALES = 22,
        MBREG_CONFIG_WS_UNIFORMITYRANGE = 23,
        MBREG_CONFIG_WS_ONLINE = 24,
        MBREG_CONFIG_RS485_ADDRESS = 25,
        /// <summary>
        /// Speed is split across two registers, with HI at 26 just before LO at 27. The same
        /// HI-then-LO adjacency holds for every HI/LO pair in this enum, so one two-register read
        /// at the HI address fetches both halves.
        /// </summary>
        MBREG_CONFIG_RS485_SPEED_HI = 26,
        MBREG_CONFIG_RS485_SPEED_LO = 27,
        MBREG_CONFIG_RS485_PARITY = 28,
        MBREG_CONFIG_RS485_REPLYDELAY = 29,
        MBREG_CONFIG_RS485_SILENTINTERVAL = 30,
        MBREG_CONFIG_RS485_PROTOCOL = 31,
        MBREG_CONFIG_HISTOGRAMRANGE = 32,
        MBREG_CONFIG_UNIFORMITYRANGE = 33,
        /// <summary>
        /// Margins are ordered above female, above male, below female, below male, so the above and
        /// below values for one gender are two apart, not adjacent.
        /// </summary>
        MBREG_CONFIG_MARGIN_ABOVE_FEMALES = 34,
        MBREG_CONFIG_MARGIN_ABOVE_MALES = 35,
        MBREG_CONFIG_MARGIN_BELOW_FEMALES = 36,
        MBREG_CONFIG_MARGIN_BELOW_MALES = 37,
        MBREG_CONFIG_FILTER = 38,
        MBREG_CONFIG_STABILIZATIONRANGE = 39,
        MBREG_CONFIG_STABILIZATIONTIME = 40,
        MBREG_CONFIG_AUTOMODE = 41,
        MBREG_CONFIG_JUMPMODE = 42,
        MBREG_CONFIG_UNITS = 43,
        MBREG_CONFIG_BACKLIGHT = 44,
        MBREG_CONFIG_COMPARISONFLOCK = 45,
        /// <summary>
        /// The last configuration register is 48, and the range up to 500 is unassigned.
        /// </summary>
        MBREG_CONFIG_CORRECTION_DAY1 = 46,
        MBREG_CONFIG_CORRECTION_DAY2 = 47,
        MBREG_CONFIG_CORRECTION_CORRECTION = 48,

        /// <summary>
        /// MBREG_CONFIG_SAVE and the alias after it share 500. Enum.ToString and Enum.GetName on a
        /// duplicated value may return either name, and a switch cannot list both as separate case
        /// labels because they are the same constant.
        /// </summary>
        MBREG_CONFIG_SAVE = 500,
        /// <summary>
        /// Commits the configuration registers written before it (the save command).
        /// </summary>
        MBREG_WS_CONFIG_COMMIT = MBREG_CONFIG_SAVE,

        /// <summary>
        /// The flock block spans 1001 to 1129: a nine-register header (1001 to 1009), then four
        /// runs of 30 curve registers.
        /// </summary>
        MBREG_FLOCK_HEADER_NUMBER = 1001,
        MBREG_FLOCK_HEADER_TITLE_1 = 1002, //title (4 regs => 8 byte + closing '\0')
        MBREG_FLOCK_HEADER_TITLE_2 = 1003,
        MBREG_FLOCK_HEADER_TITLE_3 = 1004,
        MBREG_FLOCK_HEADER_TITLE_4 = 1005,

        MBREG_FLOCK_HEADER_USECURVES = 1006,
        MBREG_FLOCK_HEADER_USEBOTHGENDERS = 1007,

        MBREG_FLOCK_HEADER_WEIGHFROM = 1008,
        MBREG_FLOCK_HEADER_WEIGHTILL = 1009,
        /// <summary>
        /// Female curve days occupy 1010 to 1039. Day n sits at 1009 + n, so day 1 is 1010 and day
        /// 30 is 1039.
        /// </summary>
        MBREG_FLOCK_CURVE_F_DAY_1 = 1010,
        MBREG_FLOCK_CURVE_F_DAY_2 = 1011,
        MBREG_FLOCK_CURVE_F_DAY_3 = 1012,
        MBREG_FLOCK_CURVE_F_DAY_4 = 1013,
        MBREG_FLOCK_CURVE_F_DAY_5 = 1014,
        MBREG_FLOCK_CURVE_F_DAY_6 = 1015,
        MBREG_FLOCK_CURVE_F_DAY_7 = 1016,
        MBREG_FLOCK_CURVE_F_DAY_8 = 1017,
        MBREG_FLOCK_CURVE_F_DAY_9 = 1018,
        MBREG_FLOCK_CURVE_F_DAY_10 = 1019,
        MBREG_FLOCK_CURVE_F_DAY_11 = 1020,
        MBREG_FLOCK_CURVE_F_DAY_12 = 1021,
        MBREG_FLOCK_CURVE_F_DAY_13 = 1022,
        MBREG_FLOCK_CURVE_F_DAY_14 = 1023,
        MBREG_FLOCK_CURVE_F_DAY_15 = 1024,
        MBREG_FLOCK_CURVE_F_DAY_16 = 1025,
        MBREG_FLOCK_CURVE_F_DAY_17 = 1026,
        MBREG_FLOCK_CURVE_F_DAY_18 = 1027,
        MBREG_FLOCK_CURVE_F_DAY_19 = 1028,
        MBREG_FLOCK_CURVE_F_DAY_20 = 1029,
        MBREG_FLOCK_CURVE_F_DAY_21 = 1030,
        MBREG_FLOCK_CURVE_F_DAY_22 = 1031,
        MBREG_FLOCK_CURVE_F_DAY_23 = 1032,
        MBREG_FLOCK_CURVE_F_DAY_24 = 1033,
        MBREG_FLOCK_CURVE_F_DAY_25 = 1034,
        MBREG_FLOCK_CURVE_F_DAY_26 = 1035,
        MBREG_FLOCK_CURVE_F_DAY_27 = 1036,
        MBREG_FLOCK_CURVE_F_DAY_28 = 1037,
        MBREG_FLOCK_CURVE_F_DAY_29 = 1038,
        MBREG_FLOCK_CURVE_F_DAY_30 = 1039,
        /// <summary>
        /// Female curve weights follow at 1040 to 1069, exactly 30 after the matching day, so day 5
        /// at 1014 pairs with weight 5 at 1044.
        /// </summary>
        MBREG_FLOCK_CURVE_F_WEIGHT_1 = 1040,
        MBREG_FLOCK_CURVE_F_WEIGHT_2 = 1041,
        MBREG_FLOCK_CURVE_F_WEIGHT_3 = 1042,
        MBREG_FLOCK_CURVE_F_WEIGHT_4 = 1043,
        MBREG_FLOCK_CURVE_F_WEIGHT_5 = 1044,
        MBREG_FLOCK_CURVE_F_WEIGHT_6 = 1045,
        MBREG_FLOCK_CURVE_F_WEIGHT_7 = 1046,
        MBREG_FLOCK_CURVE_F_WEIGHT_8 = 1047,
        MBREG_FLOCK_CURVE_F_WEIGHT_9 = 1048,
        MBREG_FLOCK_CURVE_F_WEIGHT_10 = 1049,
        MBREG_FLOCK_CURVE_F_WEIGHT_11 = 1050,
        MBREG_FLOCK_CURVE_F_WEIGHT_12 = 1051,
        MBREG_FLOCK_CURVE_F_WEIGHT_13 = 1052,
        MBREG_FLOCK_CURVE_F_WEIGHT_14 = 1053,
        MBREG_FLOCK_CURVE_F_WEIGHT_15 = 1054,
        MBREG_FLOCK_CURVE_F_WEIGHT_16 = 1055,
        MBREG_FLOCK_CURVE_F_WEIGHT_17 = 1056,
        MBREG_FLOCK_CURVE_F_WEIGHT_18 = 1057,
        MBREG_FLOCK_CURVE_F_WEIGHT_19 = 1058,
        MBREG_FLOCK_CURVE_F_WEIGHT_20 = 1059,
        MBREG_FLOCK_CURVE_F_WEIGHT_21 = 1060,
        MBREG_FLOCK_CURVE_F_WEIGHT_22 = 1061,
        MBREG_FLOCK_CURVE_F_WEIGHT_23 = 1062,
        MBREG_FLOCK_CURVE_F_WEIGHT_24 = 1063,
        MBREG_FLOCK_CURVE_F_WEIGHT_25 = 1064,
        MBREG_FLOCK_CURVE_F_WEIGHT_26 = 1065,
        MBREG_FLOCK_CURVE_F_WEIGHT_27 = 1066,
        MBREG_FLOCK_CURVE_F_WEIGHT_28 = 1067,
        MBREG_FLOCK_CURVE_F_WEIGHT_29 = 1068,
        MBREG_FLOCK_CURVE_F_WEIGHT_30 = 1069,
        /// <summary>
        /// Male curve days repeat the female layout 60 registers higher: female day 1 at 1010
        /// becomes male day 1 at 1070. Male weights then sit at 1100 to 1129.
        /// </summary>
        MBREG_FLOCK_CURVE_M_DAY_1 = 1070,
        MBREG_FLOCK_CURVE_M_DAY_2 = 1071,
        MBREG_FLOCK_CURVE_M_DAY_3 = 1072,
        MBREG_FLOCK_CURVE_M_DAY_4 = 1073,
        MBREG_FLOCK_CURVE_M_DAY_5 = 1074,
        MBREG_FLOCK_CURVE_M_DAY_6 = 1075,
        MBREG_FLOCK_CURVE_M_DAY_7 = 1076,
        MBREG_FLOCK_CURVE_M_DAY_8 = 1077,
        MBREG_FLOCK_CURVE_M_DAY_9 = 1078,
        MBREG_FLOCK_CURVE_M_DAY_10 = 1079,
        MBREG_FLOCK_CURVE_M_DAY_11 = 1080,
        MBREG_FLOCK_CURVE_M_DAY_12 = 1081,
        MBREG_FLOCK_CURVE_M_DAY_13 = 1082,
        MBREG_FLOCK_CURVE_M_DAY_14 = 1083,
        MBREG_FLOCK_CURVE_M_DAY_15 = 1084,
        MBREG_FLOCK_CURVE_M_DAY_16 = 1085,
        MBREG_FLOCK_CURVE_M_DAY_17 = 1086,
        MBREG_FLOCK_CURVE_M_DAY_18 = 1087,
        MBREG_FLOCK_CURVE_M_DAY_19 = 1088,
        MBREG_FLOCK_CURVE_M_DAY_20 = 1089,
        MBREG_FLOCK_CURVE_M_DAY_21 = 1090,
        MBREG_FLOCK_CURVE_M_DAY_22 = 1091,
        MBREG_FLOCK_CURVE_M_DAY_23 = 1092,
        MBREG_FLOCK_CURVE_M_DAY_24 = 1093,
        MBREG_FLOCK_CURVE_M_DAY_25 = 1094,
        MBREG_FLOCK_CURVE_M_DAY_26 = 1095,
        MBREG_FLOCK_CURVE_M_DAY_27 = 1096,
        MBREG_FLOCK_CURVE_M_DAY_28 = 1097,
        MBREG_FLOCK_CURVE_M_DAY_29 = 1098,
        MBREG_FLOCK_CURVE_M_DAY_30 = 1099,
        MBREG_FLOCK_CURVE_M_WEIGHT_1 = 1100,
        MBREG_FLOCK_CURVE_M_WEIGHT_2 = 1101,
        MBREG_FLOCK_CURVE_M_WEIGHT_3 = 1102,
        MBREG_FLOCK_CURVE_M_WEIGHT_4 = 1103,
        MBREG_FLOCK_CURVE_M_WEIGHT_5 = 1104,
        MBREG_FLOCK_CURVE_M_WEIGHT_6 = 1105,
        MBREG_FLOCK_CURVE_M_WEIGHT_7 = 1106,
        MBREG_FLOCK_CURVE_M_WEIGHT_8 = 1107,
        MBREG_FLOCK_CURVE_M_WEIGHT_9 = 1108,
        MBREG_FLOCK_CURVE_M_WEIGHT_10 = 1109,
        MBREG_FLOCK_CURVE_M_WEIGHT_11 = 1110,
        MBREG_FLOCK_CURVE_M_WEIGHT_12 = 1111,
        MBREG_FLOCK_CURVE_M_WEIGHT_13 = 1112,
        MBREG_FLOCK_CURVE_M_WEIGHT_14 = 1113,
        MBREG_FLOCK_CURVE_M_WEIGHT_15 = 1114,
        MBREG_FLOCK_CURVE_M_WEIGHT_16 = 1115,
        MBREG_FLOCK_CURVE_M_WEIGHT_17 = 1116,
        MBREG_FLOCK_CURVE_M_WEIGHT_18 = 1117,
        MBREG_FLOCK_CURVE_M_WEIGHT_19 = 1118,
        MBREG_FLOCK_CURVE_M_WEIGHT_20 = 1119,
        MBREG_FLOCK_CURVE_M_WEIGHT_21 = 1120,
        MBREG_FLOCK_CURVE_M_WEIGHT_22 = 1121,
        MBREG_FLOCK_CURVE_M_WEIGHT_23 = 1122,
        MBREG_FLOCK_CURVE_M_WEIGHT_24 = 1123,
        MBREG_FLOCK_CURVE_M_WEIGHT_25 = 1124,
        MBREG_FLOCK_CURVE_M_WEIGHT_26 = 1125,
        MBREG_FLOCK_CURVE_M_WEIGHT_27 = 1126,
        MBREG_FLOCK_CURVE_M_WEIGHT_28 = 1127,
        MBREG_FLOCK_CURVE_M_WEIGHT_29 = 1128,
        MBREG_FLOCK_CURVE_M_WEIGHT_30 = 1129,

        /// <summary>
        /// Flock commands for load, save and delete sit at 1500 to 1502. The two aliases below
        /// reuse 1500 and 1501 and add no new addresses.
        /// </summary>
        MBREG_FLOCK_LOAD = 1500,
        MBREG_FLOCK_SAVE = 1501,
        MBREG_FLOCK_DELETE = 1502,
        /// <summary>
        /// Writing a flock number loads that flock into the 1001 to 1129 block (the load command).
        /// </summary>
        MBREG_FLOCK_REQUEST = MBREG_FLOCK_LOAD,
        /// <summary>
        /// Stores the 1001 to 1129 block as the flock its header number names (the save command).
        /// </summary>
        MBREG_FLOCK_SAVE_COMMIT = MBREG_FLOCK_SAVE,

        /// <summary>
        /// The clock block is five registers, 2001 to 2005, with the day first and then the time.
        /// </summary>
        MBREG_DATETIME_DAY = 2001,
        MBREG_DATETIME_MONTH = 2002,
        MBREG_DATETIME_YEAR = 2003,
        MBREG_DATETIME_HOUR = 2004,
        MBREG_DATETIME_MIN = 2005,

        MBREG_DATETIME_SAVE = 2500,
        /// <summary>
        /// Sets the clock to the five date registers written before it (the save command).
        /// </summary>
        MBREG_DATETIME_NOW = MBREG_DATETIME_SAVE,

        /// <summary>
        /// MBREG_WEIGHING_ONLINE and the alias below both resolve to 3001.
        /// </summary>
        MBREG_WEIGHING_ONLINE = 3001,
        /// <summary>
        /// First of the 13 weighing registers 3001 to 3013, written as one block.
        /// </summary>
        MBREG_WS_QW_MODE = MBREG_WEIGHING_ONLINE,
        /// <summary>
        /// Registers 3002 to 3008 fill the rest of the weighing setup between the online flag and
        /// the start date.
        /// </summary>
        MBREG_WEIGHING_INITIALDAYNUMBER = 3002,
        MBREG_WEIGHING_FLOCKNUMBER = 3003,
        MBREG_WEIGHING_QW_USEBOTHGENDERS = 3004,
        MBREG_WEIGHING_QW_INITIALWFEMALES = 3005,
        MBREG_WEIGHING_QW_INITIALWMALES = 3006,
        MBREG_WEIGHING_WAITINGFORSTART = 3007,
        MBREG_WEIGHING_COMPARISONFLOCK = 3008,

        /// <summary>
        /// The weighing start date and time follow at 3009 to 3013 in the same day-first order as
        /// the clock block, ending the 13-register run.
        /// </summary>
        MBREG_WEIGHING_DATETIME_DAY = 3009,
        MBREG_WEIGHING_DATETIME_MONTH = 3010,
        MBREG_WEIGHING_DATETIME_YEAR = 3011,
        MBREG_WEIGHING_DATETIME_HOUR = 3012,
        MBREG_WEIGHING_DATETIME_MIN = 3013,

        /// <summary>
        /// Start, pause and stop are consecutive command addresses, 3500 to 3502.
        /// </summary>
        MBREG_WEIGHING_START = 3500,
        MBREG_WEIGHING_PAUSE = 3501,
        MBREG_WEIGHING_STOP = 3502,

        /// <summary>
        /// Results run from 4001 to 4109: a day number, a five-register date, per-gender
        /// statistics, two histograms and seven summary registers.
        /// </summary>
        MBREG_RESULTS_DAYNUMBER = 4001,
        MBREG_RESULTS_DATETIME_DAY = 4002,
        MBREG_RESULTS_DATETIME_MONTH = 4003,
        MBREG_RESULTS_DATETIME_YEAR = 4004,
        MBREG_RESULTS_DATETIME_HOUR = 4005,
        MBREG_RESULTS_DATETIME_MIN = 4006,
        /// <summary>
        /// Each gender's statistics take five registers, two HI/LO pairs and a count, so the male
        /// set at 4012 starts exactly 5 after the female set at 4007.
        /// </summary>
        MBREG_RESULTS_STAT_F_XSUM_HI = 4007,
        MBREG_RESULTS_STAT_F_XSUM_LO = 4008,
        MBREG_RESULTS_STAT_F_X2SUM_HI = 4009,
        MBREG_RESULTS_STAT_F_X2SUM_LO = 4010,
        MBREG_RESULTS_STAT_F_COUNT = 4011,
        MBREG_RESULTS_STAT_M_XSUM_HI = 4012,
        MBREG_RESULTS_STAT_M_XSUM_LO = 4013,
        MBREG_RESULTS_STAT_M_X2SUM_HI = 4014,
        MBREG_RESULTS_STAT_M_X2SUM_LO = 4015,
        MBREG_RESULTS_STAT_M_COUNT = 4016,
        /// <summary>
        /// Each histogram has a four-register header, with center and step as HI/LO pairs, followed
        /// by 39 count registers, for 43 registers in all.
        /// </summary>
        MBREG_RESULTS_HIST_F_CENTER_HI = 4017,
        MBREG_RESULTS_HIST_F_CENTER_LO = 4018,
        MBREG_RESULTS_HIST_F_STEP_HI = 4019,
        MBREG_RESULTS_HIST_F_STEP_LO = 4020,
        /// <summary>
        /// Female count k is at 4020 + k, so count 1 is 4021 and count 39 is 4059.
        /// </summary>
        MBREG_RESULTS_HIST_F_COUNT_1 = 4021,
        MBREG_RESULTS_HIST_F_COUNT_2 = 4022,
        MBREG_RESULTS_HIST_F_COUNT_3 = 4023,
        MBREG_RESULTS_HIST_F_COUNT_4 = 4024,
        MBREG_RESULTS_HIST_F_COUNT_5 = 4025,
        MBREG_RESULTS_HIST_F_COUNT_6 = 4026,
        MBREG_RESULTS_HIST_F_COUNT_7 = 4027,
        MBREG_RESULTS_HIST_F_COUNT_8 = 4028,
        MBREG_RESULTS_HIST_F_COUNT_9 = 4029,
        MBREG_RESULTS_HIST_F_COUNT_10 = 4030,
        MBREG_RESULTS_HIST_F_COUNT_11 = 4031,
        MBREG_RESULTS_HIST_F_COUNT_12 = 4032,
        MBREG_RESULTS_HIST_F_COUNT_13 = 4033,
        MBREG_RESULTS_HIST_F_COUNT_14 = 4034,
        MBREG_RESULTS_HIST_F_COUNT_15 = 4035,
        MBREG_RESULTS_HIST_F_COUNT_16 = 4036,
        MBREG_RESULTS_HIST_F_COUNT_17 = 4037,
        MBREG_RESULTS_HIST_F_COUNT_18 = 4038,
        MBREG_RESULTS_HIST_F_COUNT_19 = 4039,
        MBREG_RESULTS_HIST_F_COUNT_20 = 4040,
        MBREG_RESULTS_HIST_F_COUNT_21 = 4041,
        MBREG_RESULTS_HIST_F_COUNT_22 = 4042,
        MBREG_RESULTS_HIST_F_COUNT_23 = 4043,
        MBREG_RESULTS_HIST_F_COUNT_24 = 4044,
        MBREG_RESULTS_HIST_F_COUNT_25 = 4045,
        MBREG_RESULTS_HIST_F_COUNT_26 = 4046,
        MBREG_RESULTS_HIST_F_COUNT_27 = 4047,
        MBREG_RESULTS_HIST_F_COUNT_28 = 4048,
        MBREG_RESULTS_HIST_F_COUNT_29 = 4049,
        MBREG_RESULTS_HIST_F_COUNT_30 = 4050,
        MBREG_RESULTS_HIST_F_COUNT_31 = 4051,
        MBREG_RESULTS_HIST_F_COUNT_32 = 4052,
        MBREG_RESULTS_HIST_F_COUNT_33 = 4053,
        MBREG_RESULTS_HIST_F_COUNT_34 = 4054,
        MBREG_RESULTS_HIST_F_COUNT_35 = 4055,
        MBREG_RESULTS_HIST_F_COUNT_36 = 4056,
        MBREG_RESULTS_HIST_F_COUNT_37 = 4057,
        MBREG_RESULTS_HIST_F_COUNT_38 = 4058,
        MBREG_RESULTS_HIST_F_COUNT_39 = 4059,
        /// <summary>
        /// The male histogram begins 43 after the female one, at 4060. Male count k is at 4063 + k,
        /// ending at 4102.
        /// </summary>
        MBREG_RESULTS_HIST_M_CENTER_HI = 4060,
        MBREG_RESULTS_HIST_M_CENTER_LO = 4061,
        MBREG_RESULTS_HIST_M_STEP_HI = 4062,
        MBREG_RESULTS_HIST_M_STEP_LO = 4063,
        /// <summary>
        /// Male counts start 4 after the male header start, matching the female gap between 4017
        /// and 4021.
        /// </summary>
        MBREG_RESULTS_HIST_M_COUNT_1 = 4064,
        MBREG_RESULTS_HIST_M_COUNT_2 = 4065,
        MBREG_RESULTS_HIST_M_COUNT_3 = 4066,
        MBREG_RESULTS_HIST_M_COUNT_4 = 4067,
        MBREG_RESULTS_HIST_M_COUNT_5 = 4068,
        MBREG_RESULTS_HIST_M_COUNT_6 = 4069,
        MBREG_RESULTS_HIST_M_COUNT_7 = 4070,
        MBREG_RESULTS_HIST_M_COUNT_8 = 4071,
        MBREG_RESULTS_HIST_M_COUNT_9 = 4072,
        MBREG_RESULTS_HIST_M_COUNT_10 = 4073,
        MBREG_RESULTS_HIST_M_COUNT_11 = 4074,
        MBREG_RESULTS_HIST_M_COUNT_12 = 4075,
        MBREG_RESULTS_HIST_M_COUNT_13 = 4076,
        MBREG_RESULTS_HIST_M_COUNT_14 = 4077,
        MBREG_RESULTS_HIST_M_COUNT_15 = 4078,
        MBREG_RESULTS_HIST_M_COUNT_16 = 4079,
        MBREG_RESULTS_HIST_M_COUNT_17 = 4080,
        MBREG_RESULTS_HIST_M_COUNT_18 = 4081,
        MBREG_RESULTS_HIST_M_COUNT_19 = 4082,
        MBREG_RESULTS_HIST_M_COUNT_20 = 4083,
        MBREG_RESULTS_HIST_M_COUNT_21 = 4084,
        MBREG_RESULTS_HIST_M_COUNT_22 = 4085,
        MBREG_RESULTS_HIST_M_COUNT_23 = 4086,
        MBREG_RESULTS_HIST_M_COUNT_24 = 4087,
        MBREG_RESULTS_HIST_M_COUNT_25 = 4088,
        MBREG_RESULTS_HIST_M_COUNT_26 = 4089,
        MBREG_RESULTS_HIST_M_COUNT_27 = 4090,
        MBREG_RESULTS_HIST_M_COUNT_28 = 4091,
        MBREG_RESULTS_HIST_M_COUNT_29 = 4092,
        MBREG_RESULTS_HIST_M_COUNT_30 = 4093,
        MBREG_RESULTS_HIST_M_COUNT_31 = 4094,
        MBREG_RESULTS_HIST_M_COUNT_32 = 4095,
        MBREG_RESULTS_HIST_M_COUNT_33 = 4096,
        MBREG_RESULTS_HIST_M_COUNT_34 = 4097,
        MBREG_RESULTS_HIST_M_COUNT_35 = 4098,
        MBREG_RESULTS_HIST_M_COUNT_36 = 4099,
        MBREG_RESULTS_HIST_M_COUNT_37 = 4100,
        MBREG_RESULTS_HIST_M_COUNT_38 = 4101,
        MBREG_RESULTS_HIST_M_COUNT_39 = 4102,
        /// <summary>
        /// Seven single registers close the results block at 4103 to 4109. Most come as
        /// female-then-male pairs; 4107 stands alone between them.
        /// </summary>
        MBREG_RESULTS_LASTAVERAGE_F = 4103,
        MBREG_RESULTS_LASTAVERAGE_M = 4104,
        MBREG_RESULTS_TARGETWEIGHT_F = 4105,
        MBREG_RESULTS_TARGETWEIGHT_M = 4106,
        MBREG_RESULTS_REALUNIFORMITYUSED = 4107,
        MBREG_RESULTS_REALUNIFORMITY_F = 4108,
        MBREG_RESULTS_REALUNIFORMITY_M = 4109,
        /// <summary>
        /// The result commands at 4500 to 4502 are the last command group, since the calibration
        /// block has none.
        /// </summary>
        MBREG_RESULTS_LOAD_TODAY = 4500,
        MBREG_RESULTS_LOAD_FIRST_DAY = 4501,
        MBREG_RESULTS_LOAD_NEXT_DAY = 4502,

        /// <summary>
        /// Calibration values are three HI/LO pairs at 5001 to 5006 plus a single division register
        /// at 5007, the highest address in the enum.
        /// </summary>
        MBREG_CAL_ZEROCAL_HI = 5001,
        MBREG_CAL_ZEROCAL_LO = 5002,
        MBREG_CAL_RANGECAL_HI = 5003,
        MBREG_CAL_RANGECAL_LO = 5004,
        MBREG_CAL_RANGE_HI = 5005,
        MBREG_CAL_RANGE_LO = 5006,
        MBREG_CAL_DIVISION = 5007
    }
}
