/*
 * Supplies the second batch of schema statements: seven CREATE TABLE commands for suite
 * composites, their tracks, speed settings and speed items, proxy settings, suite actions and
 * suite parameters, returned for the caller to run.
 */
#region

using System;
using System.Collections.Generic;
using Bootstrap2;
using Editor.Domain.Common;

#endregion

namespace UpdateDb.Batch2
{
    /// <summary>
    ///     部件命令
    /// </summary>
    internal class SecondBatchUpdateCommand : Editor.BLL.UpdateDB.Command.IUpdateCommand
    {
        /// <summary>
        /// tblSuiteCompositeSpeed and tblSuiteCompositeProxy use SuiteCompositeId itself as their
        /// primary key, so each composite has at most one row in each. tblSuiteCompositeSpeedItem
        /// allows many rows per composite, each with TimeStart/TimeEnd and IntervalMin/IntervalMax.
        /// </summary>
        public List<string> GetCommand(DBKey key)
        {
            try
            {
                // tblSuiteTrack and tblSuiteAction use AUTOINCREMENT keys, so the database assigns
                // their ids. tblSuiteComposite's Version defaults to 1, and tblSuiteAction and
                // tblSuiteCompositeSpeedItem have no Version column.
                return new List<string>
                {
                    "CREATE TABLE tblSuiteComposite(SuiteCompositeId INTEGER PRIMARY KEY  NOT NULL , Account VARCHAR, SuiteCloneId INTEGER, SuiteCompositeName VARCHAR, GroupId INTEGER, Remark VARCHAR, Version INTEGER DEFAULT 1)",
                    "CREATE TABLE tblSuiteTrack(SuiteTrackId INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , SuiteCompositeId INTEGER REFERENCES tblSuiteComposite(SuiteCompositeId), SuiteTrackName VARCHAR, SortNumber INTEGER, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblSuiteCompositeSpeed(SuiteCompositeId INTEGER PRIMARY KEY  NOT NULL , DeviceType INTEGER, IntervalTime INTEGER, IsRandom INTEGER, Version INTEGER)",
                    "CREATE TABLE tblSuiteCompositeSpeedItem(Id INTEGER PRIMARY KEY  NOT NULL , SuiteCompositeId INTEGER, TimeStart INTEGER, TimeEnd INTEGER, IntervalMin INTEGER, IntervalMax INTEGER)",
                    "CREATE TABLE tblSuiteCompositeProxy(SuiteCompositeId INTEGER PRIMARY KEY  NOT NULL , UseProxy INTEGER, ProxyPath VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblSuiteAction(SuiteActionId INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , SuiteId INTEGER REFERENCES tblSuite(SuiteId), ParentId INTEGER, ActionId INTEGER REFERENCES tblAction(ActionId), TreeId INTEGER REFERENCES tblTreeDataBase(TreeId), SortNumber INTEGER)",
                    "CREATE TABLE tblSuiteParameter(SuiteParameterId INTEGER PRIMARY KEY  NOT NULL , SuiteID INTEGER REFERENCES tblSuite(SuiteId), ParameterId INTEGER REFERENCES tblParameter(ParameterId), ActionId INTEGER REFERENCES tblAction(ActionId), ActionParameterId INTEGER REFERENCES tblActionParameter(ActionParameterId), ParameterTypeId INTEGER, ParameterName VARCHAR, ReallName VARCHAR, ParameterText VARCHAR, OpCategory INTEGER, Version INTEGER)"
                };
            }
            catch (Exception e)
            {
                // On failure the error is logged and null is returned in place of the list.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
    }
}
