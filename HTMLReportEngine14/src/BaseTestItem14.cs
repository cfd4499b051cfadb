/*
 * Records a test item's attempts. A _TestItem owns an array of _TrialStruct slots, each holding a
 * result and two log file paths. AddTrial fills the slots in order and advances the count.
 * GetTrial reads only slots already filled. RevertTrial resets the slots to Incomplete with no
 * logs and restarts the count at zero. TotalResult is stored separately and set by callers;
 * nothing here derives it from the trials.
 */
namespace HTMLReportEngine14
{
    public class _TrialStruct
    {
        private _Test_Result _testresult;
        private string _logfile;
        private string _logfileEx;

        public _Test_Result TestResult
        {
            get { return _testresult; }
            set { _testresult = value; }
        }

        public string LogFile
        {
            get { return _logfile; }
            set { _logfile = value; }
        }

        public string LogFileEx
        {
            get { return _logfileEx; }
            set { _logfileEx = value; }
        }


    }

    public class _TestItem
    {
        private string _itemname;
        private string _itemdesc;
        private int _trialcnt;
        private int _maxtrialcnt;
        /// <summary>
        /// All slots are created in the constructor; entries at or beyond _trialcnt are not yet in
        /// use.
        /// </summary>
        private _TrialStruct[] _trial;
        private _Test_Result _totalresult;

        public _TestItem(string itemname, string itemdesc, int maxtrial_count)
        {
            _itemname = itemname;
            _itemdesc = itemdesc;
            _maxtrialcnt = maxtrial_count;
            _trial = new _TrialStruct[_maxtrialcnt];

            // Each slot is created up front so AddTrial can write its fields directly, and each
            // starts in the same state RevertTrial restores.
            for (int i = 0; i < _maxtrialcnt; i++)
            {
                _trial[i] = new _TrialStruct();

                _trial[i].TestResult = _Test_Result.Incomplete;
                _trial[i].LogFile = null;
                _trial[i].LogFileEx = null;
            }

            _trialcnt = 0;

            _totalresult = _Test_Result.Incomplete;

        }

        public string ItemName
        {
            get { return _itemname; }
            set { _itemname = value; }
        }

        public string ItemDesc
        {
            get { return _itemdesc; }
            set { _itemdesc = value; }
        }

        public _Test_Result TotalResult
        {
            get { return _totalresult; }
            set { _totalresult = value; }
        }

        public int TrialCnt
        {
            get { return _trialcnt; }
            // Setting the count directly moves where AddTrial writes next and which slots GetTrial
            // will return.
            set { _trialcnt = value; }
        }

        public int MaxTrialCnt
        {
            get { return _maxtrialcnt; }
            set
            {
                // A raised maximum gets new empty slots, so AddTrial and RevertTrial stay inside
                // the array.
                int oldLength = _trial.Length;
                if (value > oldLength)
                    System.Array.Resize(ref _trial, value);
                for (int i = oldLength; i < value; i++)
                    _trial[i] = new _TrialStruct();
                _maxtrialcnt = value;
            }
        }

        public bool AddTrial(_Test_Result testresult, string logfile, string logfileEx)
        {
            // Refuses once the count reaches the maximum, so at most maxtrial_count attempts are
            // stored; with a maximum of 3, the fourth returns false.
            if (_trialcnt >= _maxtrialcnt)
                return false;

            _trial[_trialcnt].TestResult = testresult;
            _trial[_trialcnt].LogFile = logfile;
            _trial[_trialcnt].LogFileEx = logfileEx;
            _trialcnt++;

            return true;
        }

        public bool RevertTrial()
        {
            // Resets up to the maximum, not just the used slots, so nothing from earlier attempts
            // survives.
            for (int i = 0; i < _maxtrialcnt; i++)
            {
                _trial[i].TestResult = _Test_Result.Incomplete;
                _trial[i].LogFile = null;
                _trial[i].LogFileEx = null;
            }

            _trialcnt=0;

            // There is no failing path, so the result is always true.
            return true;

        }

        public _TrialStruct GetTrial(int indx)
        {
            // With two trials added, GetTrial(1) returns the second and GetTrial(2) returns null.
            // The stored object itself is returned, so a caller's changes alter the item's record.
            if (indx >= _trialcnt)
                return null;

            return _trial[indx];

        }

    }
}
