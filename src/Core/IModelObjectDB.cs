/*
 * Contract for saving one model object or a list of them, with an optional database name.
 */
using System.Collections.Generic;
using GarriFen.Comm;

namespace GarriFen.Core
{
	interface IModelObjectDB
	{
		DBResult Save(List<ModelObjectBase> dataList, string dbname = "");

		DBResult Save(ModelObjectBase modData, string dbname = "");
	}
}
