/*
 * Checks MatrixData: the consistency report, row and column extraction across every part, the
 * category vector forms, binary serialization and session files. Annotate gives each test the same
 * starting matrix, with values, quality, imputed flags, annotation rows and one annotation column
 * of each kind, so the expected numbers below can be traced back to it. RoundTrip sends an object
 * through BinaryFormatter in memory. The session test instead goes through PerseusWorkflowModel's
 * own save and read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PerseusApi.Generic;
using PerseusLibS.Data;
using PerseusLibS.Data.Category;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using Xunit;

namespace PerseusLibS.Tests
{
    public class MatrixDataTests
    {
        /// <summary>
        /// Serializes x into a memory stream and deserializes it as T.
        /// </summary>
        private static T RoundTrip<T>(T x)
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, x);
            // The stream is rewound so that Deserialize reads from the first byte written.
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Gives m 3 rows and 2 columns of values, quality and imputed flags, two annotation rows and one annotation
        /// column of every kind.
        /// </summary>
        private static MatrixData Annotate(MatrixData m)
        {
            m.Values.Set(new float[,] { { 1, 2 }, { 3, 4 }, { 5, float.NaN } });
            m.Quality.Set(new float[,] { { 10, 20 }, { 30, 40 }, { 50, 60 } });
            m.IsImputed.Set(new[,] { { true, false }, { false, false }, { false, true } });
            m.ColumnNames = new List<string> { "A", "B" };
            m.ColumnDescriptions = new List<string> { "a", "b" };
            m.AddStringRow("group", "g", new[] { "x", "y" });
            m.AddNumericRow("day", "d", new[] { 1.0, 2.0 });
            // Clearing first drops any columns the matrix already has, such as the text column T
            // that LoadMatrix creates in the session test, so exactly these four columns follow.
            m.ClearAnnotationColumns();
            m.AddStringColumn("id", "i", new[] { "r0", "r1", "r2" });
            m.AddNumericColumn("score", "s", new[] { 0.5, 1.5, double.NaN });
            m.AddCategoryColumn("kind", "k", new[] { new[] { "k", "j" }, null, new[] { "z" } });
            m.AddMultiNumericColumn("peaks", "p", new[] { new[] { 1.0 }, new double[0], new[] { 2.0, 3.0 } });
            return m;
        }

        [Fact]
        public void IsConsistentReportsEveryMismatchInOneMessage()
        {
            MatrixData m = Annotate(new MatrixData());
            Assert.True(m.IsConsistent(out string err));
            // A consistent matrix reports an empty string, not null.
            Assert.Equal("", err);
            m.ColumnNames.Add("C");
            m.AddStringColumn("short", "", new[] { "a", "b" });
            // This cuts every annotation column, including the two-row "short" one, to rows 0 and
            // 1, so they agree at 2 rows. The values, quality and imputed matrices are then reset
            // to 3, 1 and 4 rows to clash with them and with each other.
            m.ExtractRows(new[] { 0, 1 });
            m.Values.Set(new float[3, 2]);
            m.Quality.Set(new float[1, 2]);
            m.IsImputed.Set(new bool[4, 2]);
            Assert.False(m.IsConsistent(out err));
            string nl = Environment.NewLine;
            // All mismatches come in one message, in this order, and each line ends with a
            // newline, including the last.
            Assert.Equal("Column count mismatch between annotation rows 3 and values 2" + nl +
                "Column count mismatch between column names 3 and column descriptions 2" + nl +
                "Row count mismatch between main values 3 and annotation columns 2" + nl +
                "Row count mismatch between main values 3 and quality matrix 1" + nl +
                "Row count mismatch between main values 3 and imputation matrix 4" + nl, err);
            // Without values the row count is that of the annotation columns.
            m.Clear();
            m.AddStringColumn("id", "", new[] { "a", "b", "c", "d" });
            // With no values, the matrix takes its 4 rows from the annotation column and is
            // consistent.
            Assert.Equal(4, m.RowCount);
            Assert.True(m.IsConsistent(out err), err);
        }

        [Fact]
        public void ExtractRowsAndColumnsCutEveryPartWithTheSameIndices()
        {
            MatrixData m = Annotate(new MatrixData());
            // Indices pick and reorder rows: row 2 comes first, so Values gives 5 then 1 and
            // Quality gives 50 then 10.
            m.ExtractRows(new[] { 2, 0 });
            Assert.Equal(2, m.RowCount);
            Assert.Equal(new[] { 5f, 1f, 50f, 10f }, new[] { m.Values[0, 0], m.Values[1, 0], m.Quality[0, 0], m.Quality[1, 0] });
            // Imputed row 2 was {false, true} and row 0 was {true, false}, which gives this order
            // across the two columns.
            Assert.Equal(new[] { false, true, true, false }, new[] { m.IsImputed[0, 0], m.IsImputed[1, 0], m.IsImputed[0, 1], m.IsImputed[1, 1] });
            Assert.Equal(new[] { "r2", "r0" }, m.StringColumns[0]);
            Assert.Equal(new[] { double.NaN, 0.5 }, m.NumericColumns[0]);
            Assert.Equal(new[] { new[] { "z" }, new[] { "k", "j" } }, m.GetCategoryColumnAt(0));
            Assert.Equal(new[] { new[] { 2.0, 3.0 }, new[] { 1.0 } }, m.MultiNumericColumns[0]);
            // Keeping only column 1 (B) cuts names, descriptions and annotation rows alongside the
            // matrices. The values of the rows now ordered 2, 0 become NaN and 2, and quality
            // becomes 60 and 20.
            m.ExtractColumns(new[] { 1 });
            Assert.Equal(new[] { "B", "b", "y" }, new[] { m.ColumnNames[0], m.ColumnDescriptions[0], m.StringRows[0][0] });
            Assert.Equal(new[] { 2.0 }, m.NumericRows[0]);
            Assert.Equal(new[] { float.NaN, 2f, 60f, 20f }, new[] { m.Values[0, 0], m.Values[1, 0], m.Quality[0, 0], m.Quality[1, 0] });
            Assert.Equal(new[] { true, false }, new[] { m.IsImputed[0, 0], m.IsImputed[1, 0] });
            Assert.True(m.IsConsistent(out string err), err);
        }

        [Fact]
        public void CategorySubVectorTakesTheSmallestFormAndSerializesPacked()
        {
            // Five rows of indices into four categories. Row 1 is null and reads back as an empty
            // array.
            ushort[][] rows = { new ushort[] { 0, 2 }, null, new ushort[] { 1 }, new ushort[] { 3 }, new ushort[] { 1 } };
            var v = new UshortCategoryVectorData(rows, new[] { "a", "b", "c", "d" });
            Assert.Equal(new string[0], v[1]);
            // Both picked rows are empty, so the sub-vector takes the empty form but keeps a
            // length of 2.
            ICategoryVectorData none = v.GetSubVector(new[] { 1, 1 });
            Assert.IsType<EmptyCategoryVectorData>(none);
            Assert.Equal(2, none.Length);
            // Rows 2, 1 and 4 use only "b", so the boolean form is chosen.
            ICategoryVectorData one = v.GetSubVector(new[] { 2, 1, 4 });
            Assert.IsType<BoolCategoryVectorData>(one);
            Assert.Equal(new[] { new[] { "b" }, new string[0], new[] { "b" } }, new[] { one[0], one[1], one[2] });
            // Two distinct categories, "d" and "b", still give the boolean form.
            ICategoryVectorData two = v.GetSubVector(new[] { 3, 2 });
            Assert.IsType<BoolCategoryVectorData>(two);
            Assert.Equal(new[] { new[] { "d" }, new[] { "b" } }, new[] { two[0], two[1] });
            // Three categories are used, so the ushort form is kept, with Values reduced to the
            // used ones ("a", "c", "d") in their source order and the rows renumbered.
            ICategoryVectorData more = v.GetSubVector(new[] { 0, 3, 1 });
            Assert.IsType<UshortCategoryVectorData>(more);
            Assert.Equal(new[] { "a", "c", "d" }, more.Values);
            Assert.Equal(new[] { new[] { "a", "c" }, new[] { "d" }, new string[0] }, new[] { more[0], more[1], more[2] });
            // Renumbering the sub-vector leaves the source alone.
            Assert.Equal(new[] { "a", "c" }, v[0]);
            // The vector is read back through the interface type and compared value by value and
            // row by row, including the null row.
            ICategoryVectorData back = RoundTrip<ICategoryVectorData>(v);
            Assert.Equal(v.Values, back.Values);
            for (int i = 0; i < rows.Length; i++)
            {
                Assert.Equal(v[i], back[i]);
            }
        }

        [Fact]
        public void StringVectorsRoundTripThroughBinaryFormatter()
        {
            var vectors = new StringVectors();
            // Empty strings, null entries and an empty array must each come back unchanged, since
            // Assert.Equal tells null apart from "".
            vectors.StringVecs.Add(new[] { "ab", "", null, "c" });
            vectors.StringVecs.Add(new string[0]);
            vectors.StringVecs.Add(new[] { "xyz" });
            Assert.Equal(vectors.StringVecs, RoundTrip(vectors).StringVecs);
        }

        [Fact]
        public void SessionFileKeepsMatrixWithAllAnnotations()
        {
            var wm = new PerseusWorkflowModel();
            // The loaded 3-row matrix with text column T is overwritten by Annotate, so the
            // session holds every annotation kind.
            MatrixData m = Annotate(Flows.LoadMatrix(wm, "A\tB\tT\n1\t2\tx\n3\t4\ty\n5\t6\tz\n"));
            string file = Path.GetTempFileName();
            var messages = new List<string>();
            // Problems are collected in messages instead of being thrown, so an empty list means
            // the save and the read both succeeded.
            wm.SaveSession(file, messages.Add);
            PerseusWorkflowModel read = PerseusWorkflowModel.ReadSession(file, messages.Add);
            Assert.Empty(messages);
            var m2 = (MatrixData)read.dataRepository[m.Id];
            Assert.Equal(m.Name, m2.Name);
            Assert.True(m.Equals((IData)m2));
            // Changing one quality value breaks equality, which shows that Equals compares the
            // quality matrix too.
            m2.Quality[0, 0] = 0;
            Assert.False(m.Equals((IData)m2));
            m2.ExtractRows(new[] { 2 });
            // After the read copy is cut to row 2, its category entry is "z", so the category
            // column survived the session file.
            Assert.Equal(new[] { "z" }, m2.GetCategoryColumnEntryAt(0, 0));
        }
    }
}
