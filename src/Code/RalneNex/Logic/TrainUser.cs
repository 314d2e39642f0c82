/*
 * Serializable trainee profile with default empty strings, display texts for gender and hidden
 * state, and a field-by-field copy.
 */
using System;
using UnityEngine;

namespace RalneNex
{
    [Serializable]
    public class TrainUser
    {
        public bool hidden;
        public string id = string.Empty;
        public string name = string.Empty;
        public int gender = 1;
        public string birthday = string.Empty;
        public string phone = string.Empty;
        public string job = string.Empty;
        public string eyeHistory = string.Empty;
        public string remark = string.Empty;

        public string GenderText
        {
            // 2 maps to 女; any other value, including the default 1, maps to 男.
            get { return gender == 2 ? "女" : "男"; }
        }

        public string HiddenText
        {
            get { return hidden ? "已隐藏" : "正常"; }
        }

        /// <summary>
        /// Copies all nine fields into a new object; the strings are shared, which is harmless
        /// because strings are immutable.
        /// </summary>
        public TrainUser Clone()
        {
            return new TrainUser
            {
                id = id,
                name = name,
                gender = gender,
                birthday = birthday,
                phone = phone,
                job = job,
                eyeHistory = eyeHistory,
                remark = remark,
                hidden = hidden
            };
        }
    }
}
