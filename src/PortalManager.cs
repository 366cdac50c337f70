/*
 * Builds and looks up downward drop paths across a stage grid. Initialize picks each column's
 * first non-empty cell, unless that cell is a portal exit, and has MakeDropLine trace a path from
 * it. Each path is stored under a row*100+column key, and tile spawners from the game board get
 * paths the same way. MakeDropLine walks down one column and jumps from an in-portal to its paired
 * exit, continuing from there. The lookup methods read those stored paths or the current stage's
 * portal list, so Initialize must run first.
 */
using ProtoBufClientData;
using System;
using System.Collections.Generic;
using PelbeLor.Library;
public class PortalManager {
	public Dictionary<int, List<RowColumn>> m_dropLines = new Dictionary<int, List<RowColumn>>();
	
	public int GetPortalKey(int row, int column) {
		// For example, row 3 and column 7 give key 307; keys stay distinct only while column is
		// below 100.
		return row * 100 + column;
	}
	
	public void Initialize(StageSpec stageSpec, TileBoard board) {
		for (int j = 0; j < stageSpec.Column; ++j) {
			for (int i = 0; i < stageSpec.Row; ++i) {
				byte tileKind = stageSpec.TileKindPreset[i * stageSpec.Column + j];
				if (tileKind == (byte)TileKind.none) {
					continue;
				}
				Portal portal = null;
				if (stageSpec.PortalList != null) {
					portal = stageSpec.PortalList.Find(p => p.IsLocatedIn(i, j));
				}
				// The first non-empty cell starts the column's line, and the break stops the scan
				// of that column; a column whose first such cell is an out-portal gets no line.
				if (portal == null || portal.PortalType == Portal.Type.IN) {
					List<RowColumn> dropLine = MakeDropLine(i, j, stageSpec);
					if (dropLine.Count != 0) {
						m_dropLines.Add(GetPortalKey(i, j), dropLine);
					}
					break;
				}
				
				//문워프 이면 시작점 아니므로 
				if(portal.PortalType == Portal.Type.OUT) {
					break;
				}
			}
		}
		//신규 타일 스포너 반영		
		foreach (Tile tileSpawner in GameManager.Instance.m_tileBoard.m_etcTileSpawner) {
			List<RowColumn> dropLine = MakeDropLine(tileSpawner.m_row, tileSpawner.m_column, stageSpec, true);
			
			// Dictionary.Add throws if a spawner's key matches a column start already stored.
			m_dropLines.Add(GetPortalKey(tileSpawner.m_row, tileSpawner.m_column), dropLine);
		}
	}
	
	/// <summary>
	/// When the flag is true, the first BlockMaker met is kept in the line and the flag is cleared,
	/// so any later BlockMaker ends the walk.
	/// </summary>
	public List<RowColumn> MakeDropLine(int startRow, int startColumn, StageSpec stageSpec, bool continueWhenFindBlockMaker = false) {
		List<RowColumn> list = new List<RowColumn>();
		int row = startRow;
		int currentColumn = startColumn;
		//추가 InPortal 컬럼이 다른데 다음이 Out포탈이라 무시될때 True;
		bool IsBefore = false;
		
		for (int i = row; i < stageSpec.Row; ++i) {
			byte tileKind = stageSpec.TileKindPreset[i * stageSpec.Column + currentColumn];
			
			if (tileKind == (byte)TileKind.none) {
				continue;
			} else if (tileKind == (byte)TileKind.BlockMaker) {
				if (continueWhenFindBlockMaker == false) {
					break;
				}
				continueWhenFindBlockMaker = false;
			}
			
			List<Portal> checkPortalArray = (stageSpec.PortalList != null) ? stageSpec.PortalList.FindAll(portal => portal.IsLocatedIn(i, currentColumn)) : new List<Portal>();

			//출구 나왔으면 중단
			Portal outPortal = checkPortalArray.Find(portal => portal.PortalType == Portal.Type.OUT);
			//Indata 들어왔을때, 엎어치기일 수 있으니 체크, 
			//break는 조건 false
			if(outPortal != null && !IsBefore) {
				break;
			}
			//이전 조건 및 값 초기화
			IsBefore = false;
			
			RowColumn rowColumn = new RowColumn(i, currentColumn);
			Portal inPortal = checkPortalArray.Find(portal => portal.PortalType == Portal.Type.IN);
			//포탈에 노드가 추가되므로 우선 포탈로 가게--> 루프시 break
			if(inPortal != null)
			{
				// The in-portal cell is still added to the list with its own coordinates, even
				// though the walk then jumps to the exit.
				rowColumn.hasPortalType = Portal.Type.IN;
				
				Portal outPortal2 = stageSpec.PortalList.Find(portal => portal.ID == inPortal.ID && portal != inPortal);
				
				if(outPortal2 == null) {
				//출구가 없으면 어차피 끄덕없음 그래서 break;
					break;
				}
				// Setting i one above the exit lets the loop's ++i land on the exit cell; an exit
				// at row 5 sets i to 4, and the next cell read is row 5 in the exit's column.
				i = outPortal2.Row - 1;
				currentColumn = outPortal2.Column;
				
				IsBefore = true;
			}
			// Meeting a cell already in the list ends the walk, so portals that lead back into
			// each other cannot loop forever.
			if (list.Contains(rowColumn)) {
				break;
			}
			list.Add(rowColumn);
			
		}
		return list;
	}
	
	public Portal FindPortal(int row, int column, Portal.Type portalType) {
		Portal portal = GameManager.Instance.CurrentStage.PortalList.Find(p => (p.Row == row) && (p.Column == column) && (p.PortalType == portalType));
		return portal;
	}
	
	public Portal FindLinkinPortal(Portal portal) {
		// A portal's link is the portal with the same ID and the opposite type; any type other
		// than IN looks for an IN.
		Portal.Type findTargetType = ((portal.PortalType != Portal.Type.IN) ? Portal.Type.IN : Portal.Type.OUT);
		Portal portal2 = GameManager.Instance.CurrentStage.PortalList.Find(p => (p.ID == portal.ID) && (p.PortalType == findTargetType));
		return portal2;
	}

	/// <summary>
	/// Returns the first stored line containing the cell, in dictionary enumeration order, or null
	/// when no line contains it.
	/// </summary>
	public List<RowColumn> FindDropLine(int row, int column) {
		Dictionary<int, List<RowColumn>>.Enumerator enumerator = m_dropLines.GetEnumerator();
		while(enumerator.MoveNext()) {
			using(List<RowColumn>.Enumerator enumerator1 = enumerator.Current.Value.GetEnumerator()) {
				while(enumerator1.MoveNext()) {
					if(enumerator1.Current.row == row) {
						if(enumerator1.Current.column == column) {
							return enumerator.Current.Value;
						}
					}
				}
			}
		}
		return null;
	}
	
	public List<RowColumn> FindDropLineStartedFromTileSpawner(Tile spawner) {
		List<RowColumn> rowColumn = null;
		// Spawner lines are keyed by the spawner's own cell; the result is null if that key was
		// never stored.
		m_dropLines.TryGetValue(GetPortalKey(spawner.m_row, spawner.m_column), out rowColumn);
		return rowColumn;
	}
}
