/*
 * Supplies the first batch of schema statements, a fixed list of CREATE TABLE commands. They cover
 * groups, parameter and action classes, the suite composite, track, action and parameter class
 * tables, tree-database classes, and the condition parameter, template and item tables. GetCommand
 * only builds and returns the strings; running them is left to whoever calls it through
 * IUpdateCommand.
 */
#region

using System;
using System.Collections.Generic;
using Bootstrap2;
using Editor.Domain.Common;

#endregion

namespace UpdateDb.Batch1
{
    /// <summary>
    /// 更新组
    /// </summary>
    internal class FirstBatchUpdateCommand : Editor.BLL.UpdateDB.Command.IUpdateCommand
    {
        /// <summary>
        /// Returns the same twelve statements on each call, in list order, and every table they
        /// create carries a Version INTEGER column.
        /// </summary>
        public List<string> GetCommand(DBKey key)
        {
            try
            {
                // These are plain CREATE TABLE statements without IF NOT EXISTS, so one fails
                // against a database that already has that table. Several REFERENCES clauses name
                // tables not created here: tblSuiteComposite and tblSuiteTrack come from the
                // second batch, while tblActionSet, tblSuite, tblAction, tblTreeDataBase and
                // tblUrlName are in neither list. tblConditionItem links a template to a
                // parameter, ordered by SortNum, and tblTreeDataBaseClass is the only table here
                // without a primary key.
                return new List<string>
                {
                    "CREATE TABLE tblGroup(GroupId INTEGER PRIMARY KEY  NOT NULL , GroupName VARCHAR, SortNumber INTEGER, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblParameterClass(ParameterClassId INTEGER PRIMARY KEY  NOT NULL , GroupId INTEGER REFERENCES tblGroup(GroupId), ParameterTypeId INTEGER, ParameterClassName VARCHAR, ParameterClassText VARCHAR, OpCategory INTEGER, SortNumber INTEGER, ReferClassId INTEGER, ReferColumn VARCHAR, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblActionClass(ActionClassId INTEGER PRIMARY KEY  NOT NULL , ActionSetId INTEGER REFERENCES tblActionSet(ActionSetId), ActionTypeId INTEGER, Account VARCHAR, ActionClassName VARCHAR, ActionClassText VARCHAR, JumpMark VARCHAR, SortNumber INTEGER, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblActionParameterClass(ActionParameterClassId INTEGER PRIMARY KEY  NOT NULL , ActionClassId INTEGER REFERENCES tblActionClass(ActionClassId), ParameterClassName VARCHAR, ParameterClassText VARCHAR, ParameterValue VARCHAR, OpCategory INTEGER, SortNumber INTEGER, Version INTEGER)",
                    "CREATE TABLE tblSuiteCompositeClass(SuiteCompositeClassId INTEGER PRIMARY KEY  NOT NULL , SuiteCompositeId INTEGER REFERENCES tblSuiteComposite(SuiteCompositeId), ActionClassId INTEGER, ActionClassName VARCHAR, ActionClassText VARCHAR, SortNumber INTEGER, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblSuiteTrackClass(SuiteTrackClassId INTEGER PRIMARY KEY  NOT NULL , SuiteTrackId INTEGER REFERENCES tblSuiteTrack(SuiteTrackId), ActionClassId INTEGER, ActionClassName VARCHAR, ActionClassText VARCHAR, SortNumber INTEGER, Remark VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblSuiteActionClass(SuiteActionClassId INTEGER PRIMARY KEY  NOT NULL , SuiteId INTEGER REFERENCES tblSuite(SuiteId), ActionId INTEGER REFERENCES tblAction(ActionId), ActionClassId INTEGER REFERENCES tblActionClass(ActionClassId), ActionTypeId INTEGER, JumpMark VARCHAR, Account VARCHAR, ActionClassName VARCHAR, ActionClassText VARCHAR, Version INTEGER)",
                    "CREATE TABLE tblSuiteParameterClass(SuiteParameterClassId INTEGER PRIMARY KEY  NOT NULL , SuiteId INTEGER REFERENCES tblSuite(SuiteId), ParameterClassId INTEGER REFERENCES tblParameterClass(ParameterClassId), ActionClassId INTEGER REFERENCES tblActionClass(ActionClassId), ActionParameterClassId INTEGER REFERENCES tblActionParameterClass(ActionParameterClassId), ParameterTypeId INTEGER, ParameterClassName VARCHAR, ParameterClassText VARCHAR, OpCategory INTEGER, Version INTEGER)",
                    "CREATE TABLE tblTreeDataBaseClass(TreeId INTEGER REFERENCES tblTreeDataBase(TreeId), ParentId INTEGER, TreeName VARCHAR, TreeClassId INTEGER, TreeClassName VARCHAR, TreeTypeId INTEGER, FilePath VARCHAR, ThemeId INTEGER, Remark VARCHAR, Version INTEGER, TreeClassVersion INTEGER)",
                    "CREATE TABLE tblConditionParameter(ParameterId INTEGER PRIMARY KEY  NOT NULL , ParameterName VARCHAR, ParameterText VARCHAR, SpellType INTEGER, Version INTEGER)",
                    "CREATE TABLE tblConditionTemplate(Id INTEGER PRIMARY KEY  NOT NULL , URLName VARCHAR, URLModelId INTEGER REFERENCES tblUrlName(URLModelId), VisitRule INTEGER, DataType INTEGER, PageName VARCHAR, PageText VARCHAR, FpReferMT INTEGER, Version INTEGER)",
                    "CREATE TABLE tblConditionItem(Id INTEGER PRIMARY KEY  NOT NULL , ConditionTemplateId INTEGER REFERENCES tblConditionTemplate(Id), ParameterId INTEGER REFERENCES tblConditionParameter(ParameterId), SortNum INTEGER, PropertyDescription VARCHAR, ParameterValue VARCHAR, Remark VARCHAR, Version INTEGER)"
                };
            }
            catch (Exception e)
            {
                // The failure is logged and the caller receives null instead of a list, so it has
                // to check for null before iterating.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
    }
}
