/*
 * Message kinds; Created shares Insert's value, 0, so the two compare equal.
 */
using DalvoTra.Utils;
using DalvoTra.Data;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;

namespace DalvoTra.DataGenerator.Engine
{
	public enum NxMessageType
	{
		Insert,
		Update,
		Created = Insert
	}
}
