using System;
using System.Collections;
using System.Collections.Generic;

using EvriDex.PecTypes;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex {
  /// <summary>
  /// Base for the per-family lane status factories. GetFactory picks the subclass from the device
  /// type and seeds it with port width maps read from the device's memory-mapped port configuration
  /// registers.
  /// </summary>
  public abstract class PecQueryLaneStatusFactory {
    public PecQueryLaneStatusFactory() {
    }

    /// <summary>
    /// A factory method that returns the lane status factory for the given PEX device
    /// </summary>
    /// <param name="deviceKey">Key of the device to query</param>
    /// <returns>The lane status factory for the device</returns>
    public static PecQueryLaneStatusFactory GetFactory(PdeDeviceKey deviceKey) {
      // Device types not listed below throw PdeUnknownDeviceException, and the DMA function of
      // several families throws PdeUnsupportedException. Otherwise a factory is always returned,
      // even when every register read failed; in that case it holds no port width entries.
      PecQueryLaneStatusFactory factory = null;

      uint data = 0;
      uint baseAddr = 0;
      uint mask = 0;

      // Get the VA base for the device
      PdeDeviceManager devMgr = PdeMgrFactory.GetFactory().DeviceManager;
      
      // Register reads go through the proxy opened with REMOTE access. The Cygnus and Draco cases
      // cast this proxy to PdeCygnusRemDevice, which throws InvalidCastException for any other
      // proxy type.
      PdeDeviceProxy device = devMgr.GetDevice(deviceKey,
        PdeDeviceAccessMode.REMOTE);

      // UInt32.MaxValue marks a failed read: every catch resets to it and every map build is
      // skipped on it. A register that really reads back as all ones is therefore treated like a
      // failed read.
      uint value = UInt32.MaxValue;

      switch (deviceKey.PdeDevType) {
        case PdeDeviceTypes.Pex8516:
          PdeVegaLaneStatusFactory vega16lsClass = new PdeVegaLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            vega16lsClass.ConstructPortWidthMap(deviceKey.PdeDevType, STATIONS.STATION0, (PecVegaPortConfig)value);
          }

          factory = vega16lsClass;
          break;

        case PdeDeviceTypes.Pex8532:
        case PdeDeviceTypes.Pex8524:
          PdeVegaLaneStatusFactory vega16lsClass2s = new PdeVegaLaneStatusFactory();
          try {
            // The catch below is empty, yet the marker still holds: value was preset to
            // UInt32.MaxValue, and a read that throws leaves it unassigned.
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            
          }
          if (value != UInt32.MaxValue) {
            vega16lsClass2s.ConstructPortWidthMap(deviceKey.PdeDevType, STATIONS.STATION0, (PecVegaPortConfig)value);
          }

          // Station 1 is read whether or not station 0 succeeded. value is overwritten or reset
          // either way, so one failed station never blocks the other.
          try {
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.STATION1_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            vega16lsClass2s.ConstructPortWidthMap(deviceKey.PdeDevType, STATIONS.STATION1, (PecVegaPortConfig)value);
          }

          factory = vega16lsClass2s;
          break;

        case PdeDeviceTypes.Pex8518:
        case PdeDeviceTypes.Pex8517:          
        case PdeDeviceTypes.Pex8508:
          PdeVegaLiteLaneStatusFactory vegalite12ls = 
            new PdeVegaLiteLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            vegalite12ls.ConstructPortWidthMap(deviceKey.PdeDevType, 
              STATIONS.STATION0,
              (PecVegaPortConfig)value);
          }

          factory = vegalite12ls;
          break;

        case PdeDeviceTypes.Pex8512:
          EvriDex.Pde8512LaneStatusClass pcie8512ls =
            new EvriDex.Pde8512LaneStatusClass();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            pcie8512ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0,
              (PecVegaPortConfig)value);
          }

          factory = pcie8512ls;
          break;

        case PdeDeviceTypes.Pex8111:
        case PdeDeviceTypes.Pex8112:
          factory = new Pde8111LaneStatusFactory();
          break;

        case PdeDeviceTypes.Pex8533:
        case PdeDeviceTypes.Pex8525:
          PdeAltairLaneStatusFactory alt1ls = new PdeAltairLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0,
              (PecAltairPortConfig)value);
          }

          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION1_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt1ls.ConstructPortWidthMap(deviceKey.PdeDevType, 
              STATIONS.STATION1,
              (PecAltairPortConfig)value);
          }

          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION2_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
                STATIONS.STATION2, (PecAltairPortConfig)value);
          }

          factory = alt1ls;
          break;

        case PdeDeviceTypes.Pex8547:
        case PdeDeviceTypes.Pex8548:
          // Same layout as the case above, but only stations 0 and 1 are mapped.
          PdeAltairLaneStatusFactory alt2ls = new PdeAltairLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt2ls.ConstructPortWidthMap(deviceKey.PdeDevType,
                STATIONS.STATION0,
                (PecAltairPortConfig)value);
          }

          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION1_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt2ls.ConstructPortWidthMap(deviceKey.PdeDevType, 
              STATIONS.STATION1,
              (PecAltairPortConfig)value);
          }

          factory = alt2ls;
          break;

        case PdeDeviceTypes.Pex8509:
        case PdeDeviceTypes.Pex8505:
          PdeAltairXLLaneStatusFactory alt3ls = new PdeAltairXLLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.STATION0_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            alt3ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0, (PecAltairPortConfig)value);
          }

          factory = alt3ls;
          break;

        case PdeDeviceTypes.Pex8612:
          PdeDenebLaneStatusFactory deneb1ls = new PdeDenebLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (deviceKey.PdeDevType == PdeDeviceTypes.Pex8612) {
            try {
              data = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_MODE_REGISTER_ADDR);
              // Keeps only bit 13 of the port mode register, so data is 0 or 1, and only 1 enables
              // the station 2 map below. If the read throws, data is UInt32.MaxValue; stations 0
              // and 1 still receive that value, and station 2 is left out.
              data = ((data & (0x1 << 13)) >> 13);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              data = UInt32.MaxValue;
            }
          }
          // The config register packs one 2-bit field per station, at bits 0-1, 2-3 and 4-5. For
          // value 0x26, station 0 gets 2, station 1 gets (0x26 & 0xC) >> 2 = 1, and station 2 gets
          // (0x26 & 0x30) >> 4 = 2.
          if (value != UInt32.MaxValue) {
            baseAddr = 0x3;
            mask = value & baseAddr;

            deneb1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0,
              (PecDenebPortConfig)mask, data);

            // baseAddr is a moving mask here, not an address: 0x3, then 0xC, then 0x30.
            baseAddr = baseAddr << 2;
            mask = value & baseAddr;
            mask = mask >> 2;
            deneb1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION1,
              (PecDenebPortConfig)mask, data);

            if (data == 0x1) {
              baseAddr = baseAddr << 2;
              mask = value & baseAddr;
              mask = mask >> 4;
              deneb1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
                STATIONS.STATION2,
                (PecDenebPortConfig)mask, data);
            }
          }

          factory = deneb1ls;
          break;

        case PdeDeviceTypes.Pex8616:
        case PdeDeviceTypes.Pex8632:
        case PdeDeviceTypes.Pex8648:
          PdeDenebLaneStatusFactory deneb2pts = new PdeDenebLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (deviceKey.PdeDevType == PdeDeviceTypes.Pex8612) {
            try {
              data = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_MODE_REGISTER_ADDR);
              data = ((data & (0x1 << 13)) >> 13);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              data = UInt32.MaxValue;
            }
          }
          if (value != UInt32.MaxValue) {
            baseAddr = 0x3;
            mask = value & baseAddr;

            deneb2pts.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0,
              (PecDenebPortConfig)mask, data);

            baseAddr = baseAddr << 2;
            mask = value & baseAddr;
            mask = mask >> 2;
            deneb2pts.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION1,
              (PecDenebPortConfig)mask, data);

            baseAddr = baseAddr << 2;
            mask = value & baseAddr;
            mask = mask >> 4;
            deneb2pts.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION2,
              (PecDenebPortConfig)mask, data);
          }

          factory = deneb2pts;
          break;

        case PdeDeviceTypes.Pex8624:
        case PdeDeviceTypes.Pex8647:
          PdeDenebLaneStatusFactory deneb1pts = new PdeDenebLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          // These types read no mode register, so data is passed as its initial 0. Only the
          // station 0 and 1 fields are decoded.
          if (value != UInt32.MaxValue) {
            baseAddr = 0x3;
            mask = value & baseAddr;

            deneb1pts.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION0,
              (PecDenebPortConfig)mask, data);

            baseAddr = baseAddr << 2;
            mask = value & baseAddr;
            mask = mask >> 2;
            deneb1pts.ConstructPortWidthMap(deviceKey.PdeDevType,
              STATIONS.STATION1,
              (PecDenebPortConfig)mask, data);
          }

          factory = deneb1pts;
          break;

        case PdeDeviceTypes.Pex8114:
          factory = new Pde8114LaneStatusFactory();
          break;

        case PdeDeviceTypes.Pex8613:
        case PdeDeviceTypes.Pex8606:
        case PdeDeviceTypes.Pex8608:
        case PdeDeviceTypes.Pex8609:
          // Function 1 of these devices is the DMA function, and it is rejected before any
          // register is read.
          if (deviceKey.PciFunction == 1) {
            throw new PdeUnsupportedException("Lane Status unsupported for DMA device");
          }

          PdeSiriusLaneStatusFactory sirius16LsClass = new PdeSiriusLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            baseAddr = 0x3;
            mask = value & baseAddr;
            sirius16LsClass.ConstructPortWidthMap(deviceKey.PdeDevType,
              (PecSiriusPortConfig)mask);
          }

          factory = sirius16LsClass;
          break;

        case PdeDeviceTypes.Pex8604:
        case PdeDeviceTypes.Pex8614:
        case PdeDeviceTypes.Pex8615:
        case PdeDeviceTypes.Pex8617:
        case PdeDeviceTypes.Pex8618:
        case PdeDeviceTypes.Pex8619:

          if (deviceKey.PciFunction == 1) {
            throw new PdeUnsupportedException("Lane Status unsupported for DMA device");
          }

          PdeSiriusLaneStatusFactory sirius8LsClass = new PdeSiriusLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.DENEB_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            // These types decode a 4-bit field, bits 0-3, where the types in the case above use
            // only bits 0-1.
            baseAddr = 0xF;
            mask = value & baseAddr;
            sirius8LsClass.ConstructPortWidthMap(deviceKey.PdeDevType,
              (PecSiriusPortConfig)mask);
          }

          factory = sirius8LsClass;
          break;

        case PdeDeviceTypes.Pex8625:
        case PdeDeviceTypes.Pex8649:
        case PdeDeviceTypes.Pex8664:
        case PdeDeviceTypes.Pex8680:

          PdeCygnusLaneStatusFactory cygnus1 =
            new PdeCygnusLaneStatusFactory();

          PdeCygnusRemDevice cyg1dev = (PdeCygnusRemDevice)device;

          // Station config is read only when the management port is active or the device is in
          // base mode. Otherwise the factory is returned with no port width map.
          if (cyg1dev.ActiveMgmtPortEnabled || cyg1dev.BaseMode) {
            try {
              value =
                device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }
            if (value != UInt32.MaxValue) {
              // Stations 4 and 5 are always mapped, while 1, 2 and 3 are added by comparing enum
              // values. That gives Pex8625 {0,4,5}, Pex8649 {0,1,4,5}, Pex8664 {0,1,2,4,5} and
              // Pex8680 all six, provided PdeDeviceTypes orders these four ascending.
              List<uint> stationIds = new List<uint>();
              stationIds.Add(0);
              if (deviceKey.PdeDevType > PdeDeviceTypes.Pex8625) {
                stationIds.Add(1);
              }
              if (deviceKey.PdeDevType > PdeDeviceTypes.Pex8649) {
                stationIds.Add(2);
              }
              if (deviceKey.PdeDevType == PdeDeviceTypes.Pex8680 ){
                stationIds.Add(3);
              }
              stationIds.Add(4);
              stationIds.Add(5);

              baseAddr = 0x3;
              foreach (uint stationId in stationIds) {
                byte shiftVal = (byte)(stationId * 2);
                // Shift binds tighter than &, so this is value & (0x3 << shiftVal): a 2-bit field
                // at bit 2 * stationId. For station 2 the mask is 0x30; value 0x25 gives 0x20,
                // which shifts back to 2.
                data = value & baseAddr << shiftVal;
                data = data >> shiftVal;
                cygnus1.ConstructPortWidthMap(deviceKey.PdeDevType, (PecDenebPortConfig)data,
                  (byte)stationId);
              }
            }
          }

          factory = cygnus1;
          break;

        case PdeDeviceTypes.Pex8696:
        case PdeDeviceTypes.Pex8636:
          PdeCygnusLaneStatusFactory cygnus4 =
            new PdeCygnusLaneStatusFactory();

          PdeCygnusRemDevice cyg4dev = (PdeCygnusRemDevice)device;

          if (cyg4dev.ActiveMgmtPortEnabled || cyg4dev.BaseMode) {
            try {
              value = device.ReadMmapRegisterDirect(
                EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }
            if (value != UInt32.MaxValue) {

              List<uint> stationIds = new List<uint>();
              // Every STATIONS member is mapped, each with its 2-bit field taken at bit 2 times
              // its numeric value.
              foreach (int val in Enum.GetValues(typeof(STATIONS))) {
                stationIds.Add((uint)val);
              }

              baseAddr = 0x3;
              foreach (uint stationId in stationIds) {
                byte shiftVal = (byte)(stationId * 2);
                data = value & baseAddr << shiftVal;
                data = data >> shiftVal;
                cygnus4.ConstructPortWidthMap(deviceKey.PdeDevType, 
                  (PecDenebPortConfig)data,
                  (byte) stationId);
              }
            }
          }
          factory = cygnus4;
          break;
         
          PdeCygnusLaneStatusFactory cygnus4l =
            new PdeCygnusLaneStatusFactory();

          PdeCygnusRemDevice cyg4dev1l = (PdeCygnusRemDevice)device;

          if (cyg4dev1l.ActiveMgmtPortEnabled || cyg4dev1l.BaseMode) {
            try {
              value = device.ReadMmapRegisterDirect(
                EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }

            baseAddr = 0x7;// bits 0-2
            if (value != UInt32.MaxValue) {
              data = value & baseAddr;
              cygnus4l.ConstructPortWidthMap(deviceKey.PdeDevType,
                (PecDenebPortConfig)data, 0);
            }
          }

          factory = cygnus4l;
          break;

        case PdeDeviceTypes.Pex8408:
        case PdeDeviceTypes.Pex8416:
            if (deviceKey.PciFunction >= 1) {
                throw new PdeUnsupportedException("Lane Status unsupported for DMA device");
            }

        PdeDracoLaneStatusFactory draco1 =
            new PdeDracoLaneStatusFactory();

          PdeCygnusRemDevice dra1dev = (PdeCygnusRemDevice)device;

          if (dra1dev.ActiveMgmtPortEnabled || dra1dev.BaseMode) {
            try {
              value = device.ReadMmapRegisterDirect(
                EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }

            // Draco fields are 3 bits per station, at bits 0-2, 3-5 and 6-8. For value 0x1CA,
            // station 0 gets 2, station 1 gets 1 and station 2 gets 7.
            baseAddr = 0x7;// bits 0-2
            if (value != UInt32.MaxValue) {
              data = value & baseAddr;
              draco1.ConstructPortWidthMap(deviceKey.PdeDevType,
                (PecDracoPortConfig)data, 0);

              // Only Pex8416 has a second station field; Pex8408 maps station 0 alone.
              if (deviceKey.PdeDevType == PdeDeviceTypes.Pex8416) {
                data = (value & (baseAddr << 3)) >> 3;
                draco1.ConstructPortWidthMap(deviceKey.PdeDevType,
                  (PecDracoPortConfig)data, 1);
              }
            }
          }

          factory = draco1;

          break;

        case PdeDeviceTypes.Pex8712:
        case PdeDeviceTypes.Pex8716:
        case PdeDeviceTypes.Pex8724:
        case PdeDeviceTypes.Pex8732:
        case PdeDeviceTypes.Pex8747:
        case PdeDeviceTypes.Pex8748:
            if (deviceKey.PciFunction >= 1) {
                throw new PdeUnsupportedException("Lane Status unsupported for DMA device");
            }

            PdeDracoLaneStatusFactory draco2 =
            new PdeDracoLaneStatusFactory();

          PdeCygnusRemDevice dra2dev = (PdeCygnusRemDevice)device;

          if (dra2dev.ActiveMgmtPortEnabled || dra2dev.BaseMode) {
            try {
              value =
                device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }

            baseAddr = 0x7;// bits 0-2
            if (value != UInt32.MaxValue) {
              data = value & baseAddr;
              draco2.ConstructPortWidthMap(deviceKey.PdeDevType,
                (PecDracoPortConfig)data, 0);

              // The station count grows with the enum value. Pex8712 and Pex8716 get station 0,
              // Pex8724 and Pex8732 add station 1, and Pex8747 and Pex8748 add station 2, as long
              // as PdeDeviceTypes keeps that order.
              if (deviceKey.PdeDevType >= PdeDeviceTypes.Pex8724) {
                data = (value & (baseAddr << 3)) >> 3;
                draco2.ConstructPortWidthMap(deviceKey.PdeDevType,
                  (PecDracoPortConfig)data, 1);
              }

              if (deviceKey.PdeDevType >= PdeDeviceTypes.Pex8747) {
                data = (value & (baseAddr << 6)) >> 6;
                draco2.ConstructPortWidthMap(deviceKey.PdeDevType,
                  (PecDracoPortConfig)data, 2);
              }
            }
          }

          factory = draco2;
          break;
        case PdeDeviceTypes.Pex8713:
        case PdeDeviceTypes.Pex8717:
        case PdeDeviceTypes.Pex8725:
        case PdeDeviceTypes.Pex8733:
        case PdeDeviceTypes.Pex8749:
        case PdeDeviceTypes.Pex87D0:
            if (deviceKey.PciFunction >= 1) {
                throw new PdeUnsupportedException("Lane Status unsupported for DMA device");
            }

            PdeDracoLaneStatusFactory dracop2 = new PdeDracoLaneStatusFactory();

          PdeCygnusRemDevice drap2dev = (PdeCygnusRemDevice)device;
          
          if (drap2dev.ActiveMgmtPortEnabled || drap2dev.BaseMode) {
            try {
              value =
                device.ReadMmapRegisterDirect(EvriDex.PecQueryLaneStatusFactory.CYGNUS_PORT_CONFIG_REGISTER_ADDR);
            }
            catch (PdeUtilities.PdeRegisterAccessException) {
              value = UInt32.MaxValue;
            }

            baseAddr = 0x7;// bits 0-2
            if (value != UInt32.MaxValue) {
              data = value & baseAddr;
              dracop2.ConstructPortWidthMap(deviceKey.PdeDevType,
                (PecDracoPortConfig)data, 0);
              
              // Every type in this case maps at least stations 0 and 1; station 2 is added from
              // Pex8733 upward by enum value.
              data = (value & (baseAddr << 3)) >> 3;
              dracop2.ConstructPortWidthMap(deviceKey.PdeDevType,
                (PecDracoPortConfig)data, 1);

              if (deviceKey.PdeDevType >= PdeDeviceTypes.Pex8733) {
                data = (value & (baseAddr << 6)) >> 6;
                dracop2.ConstructPortWidthMap(deviceKey.PdeDevType,
                  (PecDracoPortConfig)data, 2);
              }
            }
          }

          factory = dracop2;

          break;

        case PdeDeviceTypes.Pex3380:
        case PdeDeviceTypes.Pex8603:
        case PdeDeviceTypes.Pex2380:
        case PdeDeviceTypes.Pex3382:
        case PdeDeviceTypes.Pex8605:
          PdeMiraLaneStatusFactory mira1ls = new PdeMiraLaneStatusFactory();
          try {
            value = device.ReadMmapRegisterDirect(
              EvriDex.PecQueryLaneStatusFactory.MIRA_PORT_CONFIG_REGISTER_ADDR);
          }
          catch (PdeUtilities.PdeRegisterAccessException) {
            value = UInt32.MaxValue;
          }
          if (value != UInt32.MaxValue) {
            // Only station 0 is mapped, from bits 0-1.
            baseAddr = 0x3;
            mask = value & baseAddr;

            mira1ls.ConstructPortWidthMap(deviceKey.PdeDevType,
              (PecDenebPortConfig)mask, 0);
          }

          factory = mira1ls;
          break;
         
        default:
          string errMsg =
            "Lane status not supported for device.";
          errMsg += Environment.NewLine;
          errMsg += "Device Id: ";
          // IDs print as 4-digit uppercase hex, so device id 0x2A shows as 002A.
          errMsg += deviceKey.PciDeviceId.ToString("X").PadLeft(4,'0');
          errMsg += Environment.NewLine;
          errMsg += "Vendor Id: ";
          errMsg += deviceKey.PciVendorId.ToString("X").PadLeft(4, '0');
          throw new PdeUnknownDeviceException(errMsg);
      }

      return factory;
    }

    public abstract System.Collections.ArrayList
      getLaneStatusFields(PdeDeviceKey deviceKey);

    protected static uint LINK_CAPABILITY_REG_ADDR = 0x74;
    protected static uint LINK_STATUS_AND_CONTROL_REG_ADDR = 0x78;
    /// <summary>
    /// The station 1 and 2 copies of the port config register sit 0x8000 and 0xC000 above station
    /// 0's.
    /// </summary>
    protected static uint STATION0_PORT_CONFIG_REGISTER_ADDR = 0x224;
    protected static uint STATION1_PORT_CONFIG_REGISTER_ADDR = 0x8224;
    protected static uint STATION2_PORT_CONFIG_REGISTER_ADDR = 0xC224;
    /// <summary>
    /// DENEB and MIRA port config share offset 0x574; only the case that reads the offset tells
    /// them apart.
    /// </summary>
    protected static uint DENEB_PORT_CONFIG_REGISTER_ADDR = 0x574;
    protected static uint DENEB_PORT_MODE_REGISTER_ADDR = 0x1D8;
    protected static uint CYGNUS_PORT_CONFIG_REGISTER_ADDR = 0x300;
    protected static uint MIRA_PORT_CONFIG_REGISTER_ADDR = 0x574;
  };
}
