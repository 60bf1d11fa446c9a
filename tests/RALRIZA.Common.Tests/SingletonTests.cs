/*
 * Checks that SingletonT<T>.Instance builds one object per type and returns it on every later
 * access. It can use a private parameterless constructor. A type that only has a constructor with
 * arguments throws a descriptive exception on every access.
 */
using System;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class SingletonTests
    {
        public class Hidden
        {
            /// <summary>
            /// The only constructor is private, so the singleton must reach non-public
            /// constructors.
            /// </summary>
            private Hidden() { }
        }

        public class Other
        {
            private Other() { }
        }

        public class NeedsArgument
        {
            public NeedsArgument(int value) { }
        }

        [Fact]
        public void OneInstancePerTypeThroughAPublicOrNonPublicConstructor()
        {
            Hidden first = SingletonT<Hidden>.Instance;
            Assert.NotNull(first);
            Assert.Same(first, SingletonT<Hidden>.Instance);
            Assert.NotNull(SingletonT<Other>.Instance);
            Assert.NotNull(SingletonT<SynchronizedStorageQueueT<System.Text.StringBuilder>>.Instance);
        }

        [Fact]
        public void ATypeItCannotMakeThrowsEachTime()
        {
            // The message names the type by its short name, and the second access below throws
            // again instead of returning null.
            Exception ex = Assert.Throws<Exception>(() => SingletonT<NeedsArgument>.Instance);
            Assert.Equal("SingletonT<T> Create Object Exeption [NeedsArgument]", ex.Message);
            Assert.Throws<Exception>(() => SingletonT<NeedsArgument>.Instance);
        }
    }
}
