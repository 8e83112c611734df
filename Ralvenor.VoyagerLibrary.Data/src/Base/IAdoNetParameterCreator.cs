using System.Data;
using System.Data.Common;


namespace Ralvenor.VoyagerLibrary.Data.Base
{
    /// <summary>
    /// Describes an interface to a parameter creator object.
    /// </summary>
    public interface IAdoNetParameterCreator
    {
        /// <summary>
		/// Creates a parameter with a given name
		/// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
		/// <param name="dataType">The data type of the parameter</param>
		/// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        /// <remarks>This method uses the <see cref="NullBehaviour.ConvertNullToDBNull"/> behaviour</remarks>
		DbParameter CreateParameter(string name, object value, DbType dataType);

        /// <summary>
        /// Creates a parameter with a given name
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="dataType">The data type of the parameter</param>
        /// <param name="nullBehaviour">Specifies the <see cref="NullBehaviour"/> to use</param>
        /// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        DbParameter CreateParameter(string name, object value, DbType dataType, NullBehaviour nullBehaviour);

        /// <summary>
		/// Creates a parameter with a given name and an automatically determined datatype depending on the type of
        /// <paramref name="value"/>
		/// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
		/// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
		DbParameter CreateParameter(string name, object value);

        /// <summary>
        /// Creates a parameter with a given name and an automatically determined datatype depending on the type of
        /// <paramref name="value"/>
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="nullBehaviour">Specifies the <see cref="NullBehaviour"/> to use</param>
        /// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        DbParameter CreateParameter(string name, object value, NullBehaviour nullBehaviour);

        /// <summary>
		/// Creates a parameter with a given name
		/// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
		/// <param name="dataType">The data type of the parameter</param>
		/// <param name="size">The size of the parameter</param>
		/// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        /// <remarks>This method uses the <see cref="NullBehaviour.ConvertNullToDBNull"/> behaviour</remarks>
		DbParameter CreateParameter(string name, object value, DbType dataType, int size);

        /// <summary>
        /// Creates a parameter with a given name
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="dataType">The data type of the parameter</param>
        /// <param name="size">The size of the parameter</param>
        /// <param name="nullBehaviour">Specifies the <see cref="NullBehaviour"/> to use</param>
        /// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        DbParameter CreateParameter(string name, object value, DbType dataType, int size, NullBehaviour nullBehaviour);

        /// <summary>
        /// Creates a parameter with a given name and an automatically determined datatype depending on the type of
        /// <paramref name="value"/>
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="size">The size of the parameter</param>
        /// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        DbParameter CreateParameter(string name, object value, int size);

        /// <summary>
        /// Creates a parameter with a given name and an automatically determined datatype depending on the type of
        /// <paramref name="value"/>
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="nullBehaviour">Specifies the <see cref="NullBehaviour"/> to use</param>
        /// <param name="size">The size of the parameter</param>
        /// <returns>A valid instance of the creator's <see cref="AssociatedParameterType"/></returns>
        DbParameter CreateParameter(string name, object value, int size, NullBehaviour nullBehaviour);
    }
}
