/*
 * Imports guide and link rows from a parsed CSV package into the editor database, under a group
 * looked up for the row. Guides are either inserted or written over an existing row. Inserts,
 * updates and default-tag resets each reuse one cached database command per data type, so only the
 * first call builds it. Link rows are first mapped column by column, then matched against existing
 * links by their repeat key to choose between update and insert. Each path returns an
 * ImportReportModel, and exceptions become an error entry tied to the CSV line instead of
 * propagating.
 */
using Bootstrap2;
using CsvHelper;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;


namespace Editor.BLL.ImportExport.Import
{
	/// <summary>
	/// 导入CSV类 针对360的数据
	/// </summary>
	public partial class CsvImportQH360
	{
		#region 解析

		/// <summary>
		/// 热点
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportGuideInsert(ImportPackageModel c, DbConnection d, GridIndexFactory e, TreeEditStatusFactory g, MGuides m, MGroup p)
		{
      // The report starts as a success and is only flagged when an exception is caught below.
      ImportReportModel q = new ImportReportModel();
      q.DataType = EDataType.Guides;
      q.isError = false;
			try
			{
				// Defaults are applied first, so the plan and group fields copied from p
				// afterwards are not overwritten by them.
				BGuides.SetAddDefault(taskCommand.Key,m);
				m.PlanUUID = p.PlanUUID;
				m.PlanID = p.PlanID;
				m.GroupUUID = p.UUID;
				m.GroupID = p.ID;

				BGuides.UpdateRepeat(m);
        BGuides.UpdateBak(m);
				// Validation does not stop the insert: each error is stored on the row as a column
				// name and error code, and a row with no errors gets an empty LocalStatus.
				var l = BGuides.ToValid(taskCommand.Key,m);
        List<LocalStatusModel> xy = null;
				if (l != null && l.Count > 0)
				{
					xy = new List<LocalStatusModel>();
					foreach (var z1 in l)
					{
						LocalStatusModel zs = new LocalStatusModel();
						zs.ColumnName = z1.ColumnName;
						zs.ErrorCode = z1.ErrorCode;
						xy.Add(zs);
					}
				}
        if (xy == null || xy.Count == 0)
        {
          m.LocalStatus = "";
        }
        else
        {
          m.LocalStatus = JsonHelper.SerializeObject(xy);
        }

				// The insert command is built once, from the connection of the first call, and
				// kept in insertCommands. Later rows only rebind its parameters.
				DbCommand s = null;
				if (insertCommands.ContainsKey(EDataType.Guides))
				{
					s = insertCommands[EDataType.Guides];
				}
				else
				{
					s = DalFactory.EditorDB.Guides.GetInsertCommand(d);
					insertCommands[EDataType.Guides] = s;
				}
				DalFactory.EditorDB.Guides.SetParameter(s, m);
				DalFactory.EditorDB.Guides.ExecuteNonQuery(s);
        dataIdMap[m.GroupUUID] = m.GroupUUID;
				// The new guide is registered in the grid index and the group is marked as edited
				// in the tree status, both keyed by the group UUID.
				e.Add(EDataType.Guides, p.UUID, m.UUID);
				g.Add(EDataType.Guides, p.UUID);
        return q;
			}
			catch (Exception er)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(er);
        q.isError = true;
        // The error entry carries only the CSV line and the exception message, with no column
        // title or data.
        q.ErrorData = GetError(c.Line,null,null,er.Message);
				return q;
			}
		}

		/// <summary>
		/// 热点 覆盖模式
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportGuideUpdate(ImportPackageModel c, DbConnection d, TreeEditStatusFactory g, MGuides m, MGuides o, MGroup p)
		{
      ImportReportModel q = new ImportReportModel();
      q.DataType = EDataType.Guides;
      q.isError = false;
			try
			{
        DbCommand s = null;
        // PlanUUID, GroupUUID and LocalStatus are always written. A package column is added only
        // if the guides update map knows it.
        List<string> x = new List<string>() { "PlanUUID", "GroupUUID", "LocalStatus" };
				foreach (var c1 in c.Package)
				{
					if (ImportUpdateColumn.QH360Column.GuidesColumn.ContainsKey(c1.Column))
					{
						x.Add(c1.Column);
					}
				}
        // The update command is cached on first use, so its column set comes from the x of that
        // first call. Later calls reuse it and only rebind values for their own x.
        if (updateCommands.ContainsKey(EDataType.Guides))
        {
          s = updateCommands[EDataType.Guides];
        }
        else
        {
          s = DalFactory.EditorDB.Guides.GetUpdateCommand(d, 0, x.ToArray());
          updateCommands[EDataType.Guides] = s;
        }
        DbCommand y = null;
        if (defaultTagCommands.ContainsKey(EDataType.Guides))
        {
          y = defaultTagCommands[EDataType.Guides];
        }
        else
        {
          y = DalFactory.EditorDB.Guides.GetDefaultTagCommand(d, 0);
          defaultTagCommands[EDataType.Guides] = y;
        }

        // The imported row takes the existing row's identity and tag, so the update targets that
        // row.
        m.UUID = o.UUID;
        m.Tag = o.Tag;

        var h = BGuides.ToValid(taskCommand.Key,m);
        List<LocalStatusModel> xy = null;
        if (h != null && h.Count > 0)
        {
          xy = new List<LocalStatusModel>();
          foreach (var z1 in h)
          {
            LocalStatusModel zs = new LocalStatusModel();
            zs.ColumnName = z1.ColumnName;
            zs.ErrorCode = z1.ErrorCode;
            xy.Add(zs);
          }
        }
        // Old errors stay unless their column is rewritten now. For example, with stored errors on
        // columns A and B, A in x, and a new error on A, the result keeps B and the new A error.
        List<LocalStatusModel> z = JsonHelper.Deserialize<List<LocalStatusModel>>(o.LocalStatus);
        if (xy != null && xy.Count > 0)
        {
          if (z == null)
            z = new List<LocalStatusModel>();
          else
            z.RemoveAll((aks) => x.Contains(aks.ColumnName));
            
          z.AddRange(xy);
        }
        else
        {
          if (z != null)
            z.RemoveAll((asdjk) => x.Contains(asdjk.ColumnName));
        }
        // An empty merged list is stored as an empty string rather than as an empty JSON array.
        if (z == null || z.Count == 0)
        {
          m.LocalStatus = "";
        }
        else
        {
          m.LocalStatus = JsonHelper.SerializeObject(z);
        }

        
        // A Default tag becomes Update, so the row shows as changed by this import. Other tags are
        // kept.
        if (m.Tag == ETagType.Default)  // 赋予默认
        {
          m.Tag = ETagType.Update;
        }
        importedIdList.Add(m.UUID);
        // UUID is bound on its own, apart from the column parameters in x.
        DalFactory.EditorDB.Guides.SetParameter(s, "UUID", m.UUID);
				DalFactory.EditorDB.Guides.SetParameter(s, m, x.ToArray());
				DalFactory.EditorDB.Guides.ExecuteNonQuery(s);
        // The default-tag command for this UUID runs only when IgnoreTagCheck is 0.
        if (EditorConfig.IgnoreTagCheck == 0)
        {
          DalFactory.EditorDB.Guides.SetParameter(y, "UUID", m.UUID);
          DalFactory.EditorDB.Guides.ExecuteNonQuery(y);
        }
				// Unlike the insert path, only the tree edit status is updated here, with no grid
				// index entry.
				g.Add(EDataType.Guides, p.UUID);
        
				return q;
			}
			catch (Exception er)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(er);
        q.isError = true;
        q.ErrorData = GetError(c.Line,null,null,er.Message);
        return q;
			}
		}

		/// <summary>
		/// 解析路径
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportLinks(DbConnection c, GridIndexFactory d, TreeEditStatusFactory e, ImportPackageModel g)
		{
      ImportReportModel m = new ImportReportModel();
      m.DataType = EDataType.Links;
      m.isError = false;
      try
      {
        // A row whose group cannot be found, or whose package is empty, is skipped and reported as
        // a success.
        var o = GetGroup(g.ParentPlanName,g.ParentGroupName);
        if (g.Package == null || g.Package.Count == 0 || o == null)
        {
          return m;
        }

        MLinks p = new MLinks();
        // The out parameter replaces the MLinks created just above.
        m = MapLinkColumns(g, out p);
        // Dece1 and Dece2 fall back to "90" when blank. This runs before the mapping error check,
        // so it also happens on failed rows.
        if (string.IsNullOrEmpty(p.Dece1))
        {
          p.Dece1 = "90";
        }
        if (string.IsNullOrEmpty(p.Dece2))
        {
          p.Dece2 = "90";
        }
        if (m.isError)
        {
          return m;
        }
        
        BLinks.UpdateRepeat(p);
        
        MLinks s = null;
        
        // Links under a group tagged Delete are never matched against existing rows, so they
        // always go to the insert path.
        if (o.Tag == ETagType.Delete)
        {
          s = null;
        }
        else
        {
          // The existing link is looked up by plan, group and repeat key, loading only the listed
          // columns.
          s = BLinks.GetByRepeat(taskCommand.Key,o.PlanUUID, o.UUID, p.Repeat, "UUID", "PlanUUID", "GroupUUID", "Tag", "LocalStatus");
        }

        // An existing link is overwritten only when the import setting is Replace. Otherwise a new
        // link is inserted even when a match exists.
        if (s != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Replace)
        {
          m = UpdateLinks(g, c, e, p, s, o);
        }
        else
        {
          m = ImportLinks(g, c, d, e, p, o);
        }        
        return m;
      }
      catch (Exception er)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(er);
        m.isError = true;
        m.ErrorData = GetError(g.Line,null,null,er.Message);
        return m;
      }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel MapLinkColumns(ImportPackageModel c, out MLinks d)
		{
      ImportReportModel e = new ImportReportModel();
      e.DataType = EDataType.Links;
      e.isError = false;
      d = new MLinks();
			try
			{
				// Columns not named in the switch are ignored.
				foreach (var c1 in c.Package)
				{
					switch (c1.Column)
					{
						case "Text1": d.Text1 = c1.Data; break;
						// Each URL goes through UrlCheck by reference, which may rewrite the value
						// before it is stored.
						case "Url1": { string u = c1.Data; UrlCheck(ref u); d.Url1 = u; break; }
                        case "Dece1": d.Dece1 = c1.Data; break;
                        case "Text2": d.Text2 = c1.Data; break;
                        case "Url2": { string u = c1.Data; UrlCheck(ref u); d.Url2 = u; break; }
                        case "Dece2": d.Dece2 = c1.Data; break;
                        case "Text3": d.Text3 = c1.Data; break;
                        case "Url3": { string u = c1.Data; UrlCheck(ref u); d.Url3 = u; break; }
                        case "Dece3": d.Dece3 = c1.Data; break;
                        case "Text4": d.Text4 = c1.Data; break;
                        case "Url4": { string u = c1.Data; UrlCheck(ref u); d.Url4 = u; break; }
                        case "Dece4": d.Dece4 = c1.Data; break;
                        case "Text5": d.Text5 = c1.Data; break;
                        case "Url5": { string u = c1.Data; UrlCheck(ref u); d.Url5 = u; break; }
                        case "Dece5": d.Dece5 = c1.Data; break;
                        case "Text6": d.Text6 = c1.Data; break;
                        case "Url6": { string u = c1.Data; UrlCheck(ref u); d.Url6 = u; break; }
                        case "Dece6": d.Dece6 = c1.Data; break;
                        case "Text7": d.Text7 = c1.Data; break;
                        case "Url7": { string u = c1.Data; UrlCheck(ref u); d.Url7 = u; break; }
                        case "Dece7": d.Dece7 = c1.Data; break;
                        case "Text8": d.Text8 = c1.Data; break;
                        case "Url8": { string u = c1.Data; UrlCheck(ref u); d.Url8 = u; break; }
                        case "Dece8": d.Dece8 = c1.Data; break;
                        case "Text9": d.Text9 = c1.Data; break;
                        case "Url9": { string u = c1.Data; UrlCheck(ref u); d.Url9 = u; break; }
                        case "Dece9": d.Dece9 = c1.Data; break;
                        case "Text10": d.Text10 = c1.Data; break;
                        case "Url10": { string u = c1.Data; UrlCheck(ref u); d.Url10 = u; break; }
                        case "Dece10": d.Dece10 = c1.Data; break;
                        case "Pause":
							{
								EPause f;
								// A Pause value that cannot be parsed ends the mapping at once,
								// with the column title and raw data in the error. Fields set
								// before it stay on d, and later columns are not read.
								if (importHelper.IsPause(c1.Data, out f))
								{
                  d.Pause = f;
                }
								else
								{
									e.isError = true;
									e.ErrorData = GetError(c.Line,c1.Title,c1.Data, "失败");
									return e;
								}
								break;
							}
					}
				}
				return e;
			}
			catch (Exception er)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(er);
        e.isError = true;
        e.ErrorData = GetError(c.Line,null,null,er.Message);
        return e;
			}
    }
    #endregion


	}
}
