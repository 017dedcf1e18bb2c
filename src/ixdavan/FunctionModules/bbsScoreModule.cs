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
            this.scorelist();
        }

        public bbsScoreModule(int boardID)
        {
            _score = new scoreSingle();
            _score.BoardID = boardID;
            if(!this.scorelist(boardID))
            {
                this.scorelist();
            }
        }

        private bool scorelist()
        {
            return scorelist(0);
        }

        private bool scorelist(int boardID)
        {
            bool resc = false;
            try {    
                string[] scorestr = Config.Instance.Const_String;
                string[] tempstr;
                string[] tempstr1;
                char[] c;
                c = new char[1];
                c[0] = '|';
                tempstr1 = scorestr[0].Split(c);
                foreach(string strtemp in tempstr1)
                {
                    c = new char[1];
                    c[0] = '$';
                    tempstr = strtemp.Split(c);
                    if(tempstr[18] == boardID.ToString())
                    {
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

    }
}
