// Marks this assembly as holding EF classes mapped by attributes (DataContext.cs), so EF loads them.
[assembly: System.Data.Objects.DataClasses.EdmSchemaAttribute()]
