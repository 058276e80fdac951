namespace LanleVio.Util
{
    /// <summary>
    /// The password checks of the password windows, on plain strings. The result codes are
    /// SubPasswordWindow's: 0 wrong current password, 1 empty, 2 pattern, 3 accepted, 4 mismatch.
    /// </summary>
    public static class PwdRule
    {
        public const int PWD_ERR = 0;

        public const int EMPTY = 1;

        public const int WARN = 2;

        public const int CORRECT = 3;

        public const int NOT_SAME = 4;

        /// <summary>
        /// The current password is accepted if it matches either the device password or the
        /// super password. Checks run in order: wrong current password (0), empty new or confirm
        /// (1), pattern (2), mismatch (4), otherwise accepted (3).
        /// </summary>
        public static int CheckPwd(string curPwd, string newPwd, string confirmPwd, string devPwd, string superPwd)
        {
            if (curPwd.Equals(devPwd) || curPwd.Equals(superPwd))
            {
                if (string.IsNullOrEmpty(newPwd) || string.IsNullOrEmpty(confirmPwd))
                {
                    return EMPTY;
                }
                else
                {
                    if (IsInCharterOrNum(newPwd) && IsInCharterOrNum(confirmPwd))
                    {
                        if (newPwd.Equals(confirmPwd))
                        {
                            return CORRECT;
                        }
                        else
                        {
                            return NOT_SAME;
                        }
                    }
                    else
                    {
                        return WARN;
                    }
                }
            }
            else
            {
                return PWD_ERR;
            }
        }

        /// <summary>
        /// Allows exactly 4 ASCII letters or digits, the 4 password bytes the commands send. For
        /// example, "a1B2" passes, while "abc", "abcde" and "ab c" fail.
        /// </summary>
        public static bool IsInCharterOrNum(string pwd)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(pwd, "^[a-zA-Z\\d]{4}$");
        }

        /// <summary>
        /// The unlock check of a locked sub-device: its own password or the sub-device super
        /// password.
        /// </summary>
        public static bool IsUnlockPwd(string pwd, string devPwd, string superSubPwd)
        {
            return pwd.Equals(devPwd) || pwd.Equals(superSubPwd);
        }
    }
}
