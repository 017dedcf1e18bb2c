/*
 * Loads and saves per-board score settings held in the first element of
 * Config.Instance.Const_String. That element is a '|'-separated list of records, each made of
 * '$'-separated fields: wealth, EP and CP values for six action groups, with the board ID at index
 * 18. The constructors fill a scoreSingle by searching for a board's record and fall back to board
 * 0's record when none matches. updateScoreSetting writes Score back in the same field order,
 * replaces or appends the board's record, and saves the whole settings string to the database.
 */
using System;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
    public class bbsScoreModule
    {
        private scoreSingle _score;

        public scoreSingle Score
        {
            get{return _score;}
        }

        public bbsScoreModule()
        {
            _score = new scoreSingle();
            // Loads board 0's record; if none is found, Score keeps the values a new scoreSingle
            // starts with.
            this.scorelist();
        }

        public bbsScoreModule(int boardID)
        {
            _score = new scoreSingle();
            _score.BoardID = boardID;
            // BoardID stays at the requested board even when values fall back to board 0's record.
            // For example, board 7 with no record gets board 0's numbers, and a later
            // updateScoreSetting appends a new record ending in "7".
            if(!this.scorelist(boardID))
            {
                this.scorelist();
            }
        }

        private bool scorelist()
        {
            return scorelist(0);
        }

        /// <summary>
        /// Searches the records in order and the first match wins. Indexes 0–5 are wealth, 6–11 EP
        /// and 12–17 CP, each group ordered R, L, AT, AR, G, D.
        /// </summary>
        private bool scorelist(int boardID)
        {
            bool resc = false;
            try {    
                string[] scorestr = Config.Instance.Const_String;
                string[] tempstr;
                string[] tempstr1;
                tempstr1 = scorestr[0].Split('|');
                foreach(string strtemp in tempstr1)
                {
                    tempstr = strtemp.Split('$');
                    // A record with fewer than 19 fields throws here. The empty catch then ends
                    // the whole search and returns false, even if a later record would have
                    // matched.
                    if(tempstr[18] == boardID.ToString())
                    {
                        // If an int.Parse below fails partway through, the fields already assigned
                        // keep their new values while the method still returns false.
                        _score.AR_UserCP = int.Parse(tempstr[15]);
                        _score.AR_UserEP = int.Parse(tempstr[9]);
                        _score.AR_UserWealth = int.Parse(tempstr[3]);
                        _score.AT_UserCP = int.Parse(tempstr[14]);
                        _score.AT_UserEP = int.Parse(tempstr[8]);
                        _score.AT_UserWealth = int.Parse(tempstr[2]);
                        _score.D_UserCP = int.Parse(tempstr[17]);
                        _score.D_UserEP = int.Parse(tempstr[11]);
                        _score.D_UserWealth = int.Parse(tempstr[5]);
                        _score.G_UserCP = int.Parse(tempstr[16]);
                        _score.G_UserEP = int.Parse(tempstr[10]);
                        _score.G_UserWealth = int.Parse(tempstr[4]);
                        _score.L_UserCP = int.Parse(tempstr[13]);
                        _score.L_UserEP = int.Parse(tempstr[7]);
                        _score.L_UserWealth = int.Parse(tempstr[1]);
                        _score.R_UserCP = int.Parse(tempstr[12]);
                        _score.R_UserEP = int.Parse(tempstr[6]);
                        _score.R_UserWealth = int.Parse(tempstr[0]);
                        resc = true;
                        break;
                    }
                }
            } catch {
            }
            if(!resc) return false;
            return true;
        }

        /// <summary>
        /// 把Score写回积分设置(Const_String[0])并保存论坛设置
        /// </summary>
        public bool updateScoreSetting()
        {
            //字段顺序与scorelist的解析一致, 第18项为版面ID
            string record = string.Join("$", new string[] {
                _score.R_UserWealth.ToString(), _score.L_UserWealth.ToString(), _score.AT_UserWealth.ToString(),
                _score.AR_UserWealth.ToString(), _score.G_UserWealth.ToString(), _score.D_UserWealth.ToString(),
                _score.R_UserEP.ToString(), _score.L_UserEP.ToString(), _score.AT_UserEP.ToString(),
                _score.AR_UserEP.ToString(), _score.G_UserEP.ToString(), _score.D_UserEP.ToString(),
                _score.R_UserCP.ToString(), _score.L_UserCP.ToString(), _score.AT_UserCP.ToString(),
                _score.AR_UserCP.ToString(), _score.G_UserCP.ToString(), _score.D_UserCP.ToString(),
                _score.BoardID.ToString() });
            string scorestr = Config.Instance.Const_String[0];
            // An empty settings string yields no records instead of one empty record, so the
            // result never starts with a stray '|'.
            string[] records = scorestr.Length > 0 ? scorestr.Split('|') : new string[0];
            bool found = false;
            for(int i = 0; i < records.Length; i++)
            {
                string[] tempstr = records[i].Split('$');
                // The length check skips short records instead of throwing, so malformed entries
                // are kept unchanged in the rewritten string.
                if(tempstr.Length > 18 && tempstr[18] == _score.BoardID.ToString())
                {
                    records[i] = record;
                    found = true;
                    break;
                }
            }
            scorestr = string.Join("|", records);
            if(!found)
            {
                // For example, "a|b" with no matching record becomes "a|b|" followed by the new
                // record, and an empty string becomes just the record.
                scorestr = scorestr.Length > 0 ? scorestr + "|" + record : record;
            }
            // The in-memory setting is replaced before the database write, so it keeps the new
            // value even if the update below affects no rows.
            Config.Instance.Const_String[0] = scorestr;
            object[][] Param_Array_ = new object[1][] { new object[3] { "@Forum_Settings", (int)SqlType.NText, bbsCategoryModule.GetSettingsString() } };
            // Returns true only when the UPDATE reports at least one affected row.
            return SqlProvider.createInstance().query_none("UPDATE torralin_Config SET Forum_Settings=@Forum_Settings", Param_Array_, "ixdavan_A_ChgScoreConst") > 0;
        }

    }
}
