/*
 * Builds a digits-only timestamp; FFF drops trailing zero fractions, so lengths vary.
 */
using System;

namespace Norletix.Tools.tools.data
{
    public class MaUtil
    {
        public MaUtil()
        {
        }
        public static string GetTimestampString(DateTime date)
        {
            return date.ToString("yyyyMMddHHmmssFFF");
        }
    }
}
